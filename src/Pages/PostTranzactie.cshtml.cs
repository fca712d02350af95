/*
 * Receives a transaction over GET, writes its command lines to a text file in the cash-register
 * folder and reports the status to the configured endpoint. A transaction whose file is already
 * pending in the main folder or consumed into history is skipped unless overwriting is requested.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.IO;
using TalteTor.Pages.Models;
using Microsoft.Extensions.Logging;
using TalteTor.Shared;

namespace TalteTor.Pages
{
    [Produces("application/json")]
    public class PostTranzactieModel : PageModel
    {
        public ILogger Logger { get; }

        public PostTranzactieModel(ILoggerFactory loggerFactory)
        {
            Logger = loggerFactory.CreateLogger<PostTranzactieModel>();
        }

        /// <summary>
        /// comenzi must be a JSON array of strings; each element becomes one line of the file.
        /// </summary>
        public void OnGet(Guid tranzactieId, string comenzi, bool suprascrieFisierul = false)
        {
            List<string> lista = JsonSerializer.Deserialize<List<string>>(comenzi);

            FisierDialogCasaMarcat fDialog = new FisierDialogCasaMarcat()
            {
                TranzactieId = tranzactieId,
                ListaComenzi = lista
            };

            // Returning here writes nothing and sends no status, so repeating a request with the
            // same id is ignored unless suprascrieFisierul is true.
            if (FisierulExistaDeja(tranzactieId))
            {
                if (!suprascrieFisierul)
                {
                    return;
                }
            }

            try
            {
                SalveazaFisier(fDialog);
            }
            catch (Exception ex)
            {
                Logger.LogError("Nu pot salva fisierul " + tranzactieId.ToString("N") + " in folderul casei de marcat -> " + ex.Message);
                // On a failed write no status is sent, so the endpoint never hears of a file that
                // does not exist.
                return;
            }

            // At this point fDialog holds the full file path, the first line and the
            // TrimisaLaCasaMarcat status set by SalveazaFisier.
            DialogCuZalvilor.TrimiteStatusFisierLaZalvilor(fDialog, Logger);
        }

        private bool FisierulExistaDeja(Guid tranzactieId)
        {
            string dirFolderCasaMarcat = SetariStrings.FolderCasaMarcat;
            string dirFolderHistory = Path.Combine(SetariStrings.FolderCasaMarcat, SetariStrings.SubfolderHistory);

            string PatternNumeReussita = SetariStrings.GetNumeFisier(tranzactieId) + "*";
            string PatternNumeEroare = SetariStrings.GetNumeFisierEroare(tranzactieId) + "*";

            try
            {
                string[] fileEntries = Directory.GetFiles(dirFolderCasaMarcat, PatternNumeReussita);

                if (fileEntries.Length > 0)
                {
                    return true;
                }

                // Files the watcher has consumed sit in history under the error prefix, so a match
                // here means the transaction was already handled.
                fileEntries = Directory.GetFiles(dirFolderHistory, PatternNumeEroare);

                if (fileEntries.Length > 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // If a folder is missing or unreadable the check reports false, so the caller goes
                // on to write the file.
                Logger.LogError(DateTime.Now.ToLongTimeString() + "Nu pot verifica daca fisierul deja exista -> " +  ex.Message);
                return false;
            }

            return false;
        }


        private void SalveazaFisier(FisierDialogCasaMarcat fc)
        {
            string FolderFisiereCasaMarcat = SetariStrings.FolderCasaMarcat; 
            fc.NumeFisier = SetariStrings.GetNumeFisier(fc.TranzactieId) + ".txt";

            if (!Directory.Exists(FolderFisiereCasaMarcat))
            {
                Directory.CreateDirectory(FolderFisiereCasaMarcat);
            }
            string numeFinal = Path.Combine(FolderFisiereCasaMarcat, fc.NumeFisier);
            fc.NumeFisier = numeFinal;

            // FileMode.Create truncates an existing file, which is how an overwrite replaces the
            // old commands.
            using (FileStream fs = new FileStream(numeFinal, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine(SetariStrings.LinieComanda);
                    fc.PrimaLinieDeschidereBon = SetariStrings.LinieComanda;

                    // A null list, as from the JSON text null, throws here; the caller catches it
                    // and logs the failure.
                    foreach (string item in fc.ListaComenzi)
                    {
                        sw.WriteLine(item);
                    }
                }
            }
            fc.StatusTranzactie = StatusTranzactieCasaMarcat.TrimisaLaCasaMarcat;

        }

        /// <summary>
        /// Returns the JSON of a fixed sample transaction; fields not set here serialize as null
        /// and the status as the enum's default value.
        /// </summary>
        public string getScriptFile()
        {
            FisierDialogCasaMarcat fc = new FisierDialogCasaMarcat();
            fc.TranzactieId = new Guid("6977AAFB-06DF-4802-0E18-08D8C35C9EBB");
            fc.ListaComenzi = new List<string>()
            {
                "2;TEXT ADITIONAL Servicii medicale JALNOFEN",
                "1;ARTICOL 1 aaa bbbb;2;7;120;1.2;DENUMIRE ADITIONALA demo",
                "1;Consultatie Stomato demo;2;7;110;1.00;",
                "5;100;1;1;0;",
                "5;;2;1;0;"
            };

            string jsonString = JsonSerializer.Serialize<FisierDialogCasaMarcat>(fc);

            return jsonString;
        }
    }
}
