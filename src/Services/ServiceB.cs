/*
 * Simulates the cash-register device: every five seconds it takes each pending transaction file,
 * replaces its contents with a random result and renames it to the error prefix, where the watcher
 * service picks it up as consumed.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using TalteTor.Pages.Models;
using System.IO;

namespace TalteTor.Services
{
    public class ServiceB : BackgroundService
    {
        public ILogger Logger { get; }
        Random rng = new Random();
        public ServiceB(ILoggerFactory loggerFactory)
        {
            Logger = loggerFactory.CreateLogger<ServiceB>();
        }


        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            Logger.LogInformation("ServiceB is starting.");

            stoppingToken.Register(() =>
                Logger.LogInformation($"ServiceB is stopping."));

            while (!stoppingToken.IsCancellationRequested)
            {
                // The delay comes first, so the first pass runs five seconds after start;
                // cancellation ends the wait by throwing out of the loop.
                await Task.Delay(TimeSpan.FromSeconds(5), stoppingToken);

                try
                {
                    SimuleazaCasaMarcatDriver();

                }
                catch (Exception ex)
                {
                    // A failure on one file ends that pass, and the remaining files are retried on
                    // the next tick.
                    Logger.LogError(" Eroare: " + ex.Message);
                }
            }

            Logger.LogInformation("ServiceB has stopped.");
        }

        // Deschide toate fisierele de bon si scrie un status simulat aleator
        private void SimuleazaCasaMarcatDriver()
        {
            string FolderFisiereCasaMarcat = SetariStrings.FolderCasaMarcat;
            string[] fileEntries = Directory.GetFiles(SetariStrings.FolderCasaMarcat, SetariStrings.PrefixNumeFisierCasaMarcat + "*");
            foreach (string fisier in fileEntries)
            {
                string nume = Path.GetFileName(fisier);

                nume = nume.Replace(SetariStrings.PrefixNumeFisierCasaMarcat, SetariStrings.PrefixNumeFisierEroare);

                string numeFinal = Path.Combine(FolderFisiereCasaMarcat, nume);

                // CreateText truncates the file, so the commands are replaced by a status line and
                // a message line.
                using (StreamWriter fs = File.CreateText(fisier))
                {
                    int nrRandom = rng.Next(0, 100);
                    // Next(0, 100) gives 0 to 99, so 51 to 99 (49 values) means success and 0 to
                    // 50 (51 values) means failure.
                    if(nrRandom>50)
                    {
                        //"0-ProcesataCuSucces"
                        fs.WriteLine("0;simulat;");
                        fs.WriteLine("OK - dat la simulare");
                    }
                    else
                    {
                        //"1-ProcesataCuEroare"
                        fs.WriteLine("1;simulat;");
                        fs.WriteLine("Eroare - data la simulare");
                    }
                }

                // With the default prefixes this renames ONLINE_x.txt to ERROR_x.txt in the same
                // folder, replacing any earlier result file of that name.
                File.Move(fisier, numeFinal, true);
            }
        }
    }
}
