/*
 * Watches the cash-register folder every five seconds and reports each transaction's progress.
 * Files still carrying the pending prefix are reported as sent on every pass until they disappear;
 * files carrying the error prefix are read for a result code and error text, moved into history
 * and then reported; log-prefixed files are moved to history; files in history and the log folder
 * not accessed for three months are deleted. Folder paths are fixed when the service is
 * constructed.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using TalteTor.Pages.Models;
using System.IO;
using TalteTor.Shared;

namespace TalteTor.Services
{
    public class VerificaFisiereWinService : BackgroundService
    {
        public ILogger Logger { get; }

        /// <summary>
        /// These initializers read the statics once, when the host builds the service, so later
        /// changes from the settings page do not move the folders watched here.
        /// </summary>
        string dirFolderCasaMarcat = SetariStrings.FolderCasaMarcat;
        string dirHistory = Path.Combine(SetariStrings.FolderCasaMarcat, SetariStrings.SubfolderHistory);
        /// <summary>
        /// Uses the working directory set in Main, the same folder under which Startup places the
        /// log file.
        /// </summary>
        string dirLogs = Path.Combine(Directory.GetCurrentDirectory(), "ZalvilorLogs");

        public VerificaFisiereWinService(ILoggerFactory loggerFactory)
        {
            Logger = loggerFactory.CreateLogger<VerificaFisiereWinService>();
            
            // Creating both folders up front lets the first scans run; CreateDirectory also makes
            // any missing parents.
            if (!Directory.Exists(dirFolderCasaMarcat))
            {
                Directory.CreateDirectory(dirFolderCasaMarcat);
            }

            if (!Directory.Exists(dirHistory))
            {
                Directory.CreateDirectory(dirHistory);
            }
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            Logger.LogInformation("START - Servicul ZALVILOR de supraveghere a folderului Casei de Marcat s-a pornit");

            stoppingToken.Register(() =>
                Logger.LogInformation($"STOP - Servicul ZALVILOR de supraveghere a folderului Casei de Marcat s-a oprit."));

            while (!stoppingToken.IsCancellationRequested)
            {
                // Pending files are reported before consumed ones, so a transaction finished
                // during this pass gets its sent status before its final one.
                ProceseazaFisiereleNeconsumateDeCasaMarcat();

                ProceseazaFisiereleConsumateDeCasaMarcat();

                // The delay follows the work, so the first scan runs at once.
                await Task.Delay(TimeSpan.FromSeconds(5), stoppingToken);
            }

            Logger.LogInformation("STOP - Servicul ZALVILOR de supraveghere a folderului Casei de Marcat s-a oprit");
        }

        // Deschide toate fisierele de bon si transmite ONLINE catre ZALVILOR statusul ONLINE
        private void ProceseazaFisiereleNeconsumateDeCasaMarcat()
        {
            string[] fileEntries = Directory.GetFiles(dirFolderCasaMarcat, SetariStrings.PrefixNumeFisierCasaMarcat + "*");

            foreach (string fisier in fileEntries)
            {
                string numeFisier = Path.GetFileName(fisier);
                string numeFisierfaraExtensie = Path.GetFileNameWithoutExtension(fisier);
                // With the default prefix, ONLINE_ followed by 32 hex digits loses its prefix and
                // parses as a GUID; names that do not parse are skipped and stay in the folder.
                string guidStr = numeFisierfaraExtensie.Replace(SetariStrings.PrefixNumeFisierCasaMarcat, "");
                Guid tranzactieId;
                if (!Guid.TryParse(guidStr, out tranzactieId))
                {
                    continue;
                }

                FisierDialogCasaMarcat fDialog = new FisierDialogCasaMarcat()
                {
                    TranzactieId = tranzactieId,
                    NumeFisier = numeFisier,
                    StatusTranzactie = StatusTranzactieCasaMarcat.TrimisaLaCasaMarcat,
                    Eroare = ""
                };

                // NumeFisier here is just the file name, while the consumed branch sends the full
                // history path.
                DialogCuZalvilor.TrimiteStatusFisierLaZalvilor(fDialog, Logger);
            }
        }

        // Deschide toate fisierele de eroare si transmite catre ZALVILOR statusul
        // Si muta fisierul in folderul de History
        private void ProceseazaFisiereleConsumateDeCasaMarcat()
        {
            string[] fileEntries = Directory.GetFiles(dirFolderCasaMarcat, SetariStrings.PrefixNumeFisierEroare + "*");

            StergeFisiereVechi();

            foreach (string fisier in fileEntries)
            {
                string numeFisier = Path.GetFileName(fisier);
                string numeFisierfaraExtensie = Path.GetFileNameWithoutExtension(fisier);
                string guidStr = numeFisierfaraExtensie.Replace(SetariStrings.PrefixNumeFisierEroare, "");

                FisierDialogCasaMarcat fDialog = new FisierDialogCasaMarcat()
                {
                    NumeFisier = numeFisier
                };

                Guid tranzGuid = Guid.Empty;

                if (Guid.TryParse(guidStr, out tranzGuid))
                {
                    fDialog.TranzactieId = tranzGuid;
                    try
                    {
                        using (StreamReader sr = new StreamReader(fisier))
                        {
                            string line = sr.ReadLine();
                            if (line != null)
                            {
                                // Only a first line starting with '0' means success; any other
                                // first line means failure, and an empty file leaves the status at
                                // its default.
                                if (line.StartsWith('0'))
                                {
                                    fDialog.StatusTranzactie = StatusTranzactieCasaMarcat.ProcesataCuSucces;
                                }
                                else
                                {
                                    fDialog.StatusTranzactie = StatusTranzactieCasaMarcat.ProcesataCuEroare;
                                }
                            }
                            // The second line, if any, becomes the error text sent with the
                            // status.
                            string eroare = sr.ReadLine();
                            if (eroare != null)
                            {
                                fDialog.Eroare = eroare;
                            }
                        }

                        string numeFisierNou = Path.Combine(dirHistory, numeFisier);
                        // The file is moved before the status is sent, so a failed post does not
                        // make it be processed again; a failed read or move leaves it in place for
                        // the next pass.
                        File.Move(fisier, numeFisierNou, true);
                        fDialog.NumeFisier = numeFisierNou;

                        DialogCuZalvilor.TrimiteStatusFisierLaZalvilor(fDialog, Logger);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError("proceseaza fisiere consumate de CM-> " + ex.Message);
                    }
                }
                else
                {
                    // Ca sa nu am erori in loop - le mut pe toate de eroare ce nu prezinta in nume GUID
                    try
                    {
                        string numeFisierNou = Path.Combine(dirHistory, numeFisier);
                        // Moving names without a GUID out of the folder keeps them from being
                        // rescanned every five seconds; they are never reported.
                        File.Move(fisier, numeFisierNou, true);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError("Nu pot muta fisierele de eroare ce nu contin GUID -> " + ex.Message);
                    }
                }
            }

            // Log files are moved after the result files, overwriting any of the same name already
            // in history.
            MutaFisiereleDeLog();
        }

        private void MutaFisiereleDeLog()
        {
            string[] fileEntries = Directory.GetFiles(
                dirFolderCasaMarcat, SetariStrings.PrefixNumeFisierLog + "*");

            foreach (string fisier in fileEntries)
            {
                string numeFisier = Path.GetFileName(fisier);
                try
                {
                    string numeFisierNou = Path.Combine(dirHistory, numeFisier);
                    File.Move(fisier, numeFisierNou, true);
                }
                catch (Exception ex)
                {
                    Logger.LogError("Nu pot muta fisierele de LOG in History -> " + ex.Message);
                }

            }
        }

        private void StergeFisiereVechi()
        {
            try
            {
                string[] fileEntries = Directory.GetFiles(dirHistory);

                foreach (string fisier in fileEntries)
                {
                    var fi = new FileInfo(fisier);
                    // LastAccessTime, not the write time, decides age: a file untouched for more
                    // than three months before now is deleted.
                    if (fi.LastAccessTime < DateTime.Now.AddMonths(-3))
                        fi.Delete();
                }

                // A missing log folder throws here; the history purge above has already finished,
                // and the error is only logged.
                fileEntries = Directory.GetFiles(dirLogs);

                foreach (string fisier in fileEntries)
                {
                    var fi = new FileInfo(fisier);
                    if (fi.LastAccessTime < DateTime.Now.AddMonths(-3))
                        fi.Delete();
                }

            }
            catch (Exception ex)
            {
                Logger.LogError("Nu pot sterge fisierele vechi -> " + ex.Message);
            }
        }
    }
}
