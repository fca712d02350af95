/*
 * Loads and saves the static settings in SetariStrings as a text file with one value per line, in
 * a fixed order that ReadSetari and WriteSetari must share. The path is taken when the instance is
 * created. Writing rebuilds the command line from user and password, and I/O errors are logged
 * only when a logger was injected.
 */
using System.IO;
using Microsoft.Extensions.Logging;

namespace TalteTor.Pages.Models
{
    public class SetariManagement
    {
        readonly ILogger _logger;
        /// <summary>
        /// Captured once per instance, so a later change to SetariStrings.NumeFisierSetari,
        /// including the one ReadSetari makes, does not change which file this instance uses.
        /// </summary>
        string fileName = SetariStrings.NumeFisierSetari;
        /// <summary>
        /// Without a logger, I/O errors in both methods are caught and leave no record.
        /// </summary>
        public SetariManagement() { }
        public SetariManagement(ILogger<SetariManagement> logger)
        {
            _logger = logger;
        }

        public void ReadSetari()
        {
            try
            {
                // When the file is missing, every setting keeps its current value.
                if (File.Exists(fileName))
                {
                    using (StreamReader sr = new StreamReader(fileName))
                    {
                        // Lines are read in the order WriteSetari writes them; if the file is
                        // shorter, ReadLine returns null and the remaining settings become null.
                        SetariStrings.CodCasaMarcat = sr.ReadLine();
                        SetariStrings.User = sr.ReadLine();
                        SetariStrings.Parola = sr.ReadLine();
                        SetariStrings.LinieComanda = sr.ReadLine();
                        SetariStrings.FolderCasaMarcat = sr.ReadLine();
                        SetariStrings.NumeFisierSetari = sr.ReadLine();
                        SetariStrings.UrlZalvilorToRedirect = sr.ReadLine();
                        SetariStrings.PrefixNumeFisierCasaMarcat = sr.ReadLine();
                        SetariStrings.PrefixNumeFisierEroare = sr.ReadLine();
                        SetariStrings.PrefixNumeFisierLog = sr.ReadLine();
                        SetariStrings.SubfolderHistory = sr.ReadLine();
                    }
                }
            }
            catch (IOException ex)
            {
                if (_logger!=null)
                    _logger.LogError("Eroare la citirea din fisierul " +  SetariStrings.NumeFisierSetari + " : " + ex.Message);
            };
        }

        public void WriteSetari()
        {
            try
            {
                // CreateText creates or overwrites the file, so all settings are rewritten each
                // time.
                using (StreamWriter sw = File.CreateText(fileName))
                {
                    sw.WriteLine(SetariStrings.CodCasaMarcat);
                    sw.WriteLine(SetariStrings.User);
                    sw.WriteLine(SetariStrings.Parola);

                    // se va recalcula linia de comanda
                    var sLinieComanda = "0;" + SetariStrings.User + ";" + SetariStrings.Parola + ";1;";
                    // For example, User "ana" and Parola "x1" give "0;ana;x1;1;", replacing any
                    // value read from the file.
                    SetariStrings.LinieComanda = sLinieComanda;

                    sw.WriteLine(SetariStrings.LinieComanda);
                    sw.WriteLine(SetariStrings.FolderCasaMarcat);
                    sw.WriteLine(SetariStrings.NumeFisierSetari);
                    sw.WriteLine(SetariStrings.UrlZalvilorToRedirect);
                    sw.WriteLine(SetariStrings.PrefixNumeFisierCasaMarcat);
                    sw.WriteLine(SetariStrings.PrefixNumeFisierEroare);
                    sw.WriteLine(SetariStrings.PrefixNumeFisierLog);
                    sw.WriteLine(SetariStrings.SubfolderHistory);
                }
            }
            catch (IOException ex)
            {
                if (_logger != null)
                    _logger.LogError("Eroare la scrierea in fisierul " + SetariStrings.NumeFisierSetari + " : " + ex.Message);
            }
        }

    }
}
