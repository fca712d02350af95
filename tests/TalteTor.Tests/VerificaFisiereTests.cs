/*
 * Fills the receipt folder before the host starts, then checks the start-up scan. An ONLINE_ file
 * is reported as TrimisaLaCasaMarcat and stays in place, including ONLINE_faraGuid.txt. Each
 * ERROR_ file is reported with its first field (0 success, 1 error) as the status and its second
 * line as Eroare. The ERROR_ and Log_ files are moved to History, even ERROR_faraGuid.txt, while
 * the old file in History is expected to be removed.
 */
using System;
using System.IO;
using System.Linq;
using TalteTor.Pages.Models;
using Xunit;

namespace TalteTor.Tests
{
    public class VerificaFisiereTests
    {
        [Fact]
        public void FisiereleDinFolderulCaseiSuntRaportateSiMutateInHistory()
        {
            using var gazda = new GazdaTalteTor();
            string casa = gazda.FolderCasaMarcat, history = gazda.FolderHistory;
            Directory.CreateDirectory(history);
            Guid trimis = Guid.NewGuid(), reusit = Guid.NewGuid(), esuat = Guid.NewGuid();
            File.WriteAllText(Path.Combine(casa, "ONLINE_" + trimis.ToString("N") + ".txt"), "0;1;0;1;");
            File.WriteAllLines(Path.Combine(casa, "ERROR_" + reusit.ToString("N") + ".txt"), new[] { "0;1;", "Bon emis" });
            File.WriteAllLines(Path.Combine(casa, "ERROR_" + esuat.ToString("N") + ".txt"), new[] { "1;0;", "Hartie terminata" });
            File.WriteAllText(Path.Combine(casa, "ERROR_faraGuid.txt"), "1;");
            File.WriteAllText(Path.Combine(casa, "ONLINE_faraGuid.txt"), "0;1;0;1;");
            File.WriteAllText(Path.Combine(casa, "Log_1.txt"), "jurnal");
            string vechi = Path.Combine(history, "vechi.txt");
            File.WriteAllText(vechi, "");
            // Four months without access marks this file for deletion from History.
            File.SetLastAccessTime(vechi, DateTime.Now.AddMonths(-4));

            // Building the host is enough to start the folder scan; no request is sent.
            gazda.CreateClient();

            Assert.Equal(StatusTranzactieCasaMarcat.TrimisaLaCasaMarcat, gazda.AsteaptaStatus(trimis, f => true).StatusTranzactie);
            var s = gazda.AsteaptaStatus(reusit, f => true);
            Assert.Equal((StatusTranzactieCasaMarcat.ProcesataCuSucces, "Bon emis"), (s.StatusTranzactie, s.Eroare));
            s = gazda.AsteaptaStatus(esuat, f => true);
            Assert.Equal((StatusTranzactieCasaMarcat.ProcesataCuEroare, "Hartie terminata"), (s.StatusTranzactie, s.Eroare));
            // Moves may finish after the reports arrive, so the test waits for Log_1.txt before
            // listing the folders.
            GazdaTalteTor.Asteapta(() => File.Exists(Path.Combine(history, "Log_1.txt")));
            // Both sides are sorted because Directory.GetFiles has no defined order, and vechi.txt
            // must be absent.
            Assert.Equal(new[] { "ERROR_" + esuat.ToString("N") + ".txt", "ERROR_" + reusit.ToString("N") + ".txt", "ERROR_faraGuid.txt", "Log_1.txt" }.Order(),
                Array.ConvertAll(Directory.GetFiles(history), Path.GetFileName).Order());
            Assert.Equal(new[] { "ONLINE_" + trimis.ToString("N") + ".txt", "ONLINE_faraGuid.txt" }.Order(),
                Array.ConvertAll(Directory.GetFiles(casa), Path.GetFileName).Order());
        }
    }
}
