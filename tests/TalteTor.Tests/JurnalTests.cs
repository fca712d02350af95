/*
 * Starts the host, requests the home page, and checks that today's log under ZalvilorLogs records
 * the IndexModel.OnGet call. It also checks that an older log, whose last access was four months
 * ago, has been removed.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace TalteTor.Tests
{
    public class JurnalTests
    {
        [Fact]
        public async Task PornireaScrieJurnalulSiStergeJurnaleleVechi()
        {
            using var gazda = new GazdaTalteTor();
            string jurnale = Path.Combine(gazda.Folder, "ZalvilorLogs");
            Directory.CreateDirectory(jurnale);
            string vechi = Path.Combine(jurnale, "ZalvilorLog-20200101.txt");
            File.WriteAllText(vechi, "");
            // Age is judged by last access time, and a file idle for four months is expected to be
            // deleted at start-up.
            File.SetLastAccessTime(vechi, DateTime.Now.AddMonths(-4));
            string jurnal = Path.Combine(jurnale, "ZalvilorLog-" + DateTime.Now.ToString("yyyyMMdd") + ".txt");

            await gazda.CreateClient().GetAsync("/");

            // Logging may lag behind the response, so the file is polled before the assertion.
            GazdaTalteTor.Asteapta(() => Citeste(jurnal).Contains("TalteTor.Pages.IndexModel.OnGet"));
            Assert.Contains("TalteTor.Pages.IndexModel.OnGet", Citeste(jurnal));
            Assert.False(File.Exists(vechi));
        }

        internal static string Citeste(string fisier)
        {
            if (!File.Exists(fisier))
                return "";
            // FileShare.ReadWrite lets this read the log while the program still holds it open for
            // writing. A missing file reads as empty, so polling just continues.
            using var sr = new StreamReader(new FileStream(fisier, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            return sr.ReadToEnd();
        }
    }
}
