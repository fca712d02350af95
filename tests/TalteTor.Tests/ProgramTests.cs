/*
 * Runs the built TalteTor.dll as a separate dotnet process to check that Main reads
 * ZalvilorSetari.txt from the program's own folder, even when started elsewhere. The settings file
 * holds one value per line, in the same order SetariTests expects SetariManagement to write them.
 * The test retries until the home page answers, then checks that the page shows the CodCasaMarcat
 * from the file and that History was created under the configured folder. Finally it kills the
 * process and removes its files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace TalteTor.Tests
{
    public class ProgramTests
    {
        [Fact]
        public async Task MainPornesteCuSetarileDinFolderulProgramului()
        {
            // Written next to TalteTor.dll in the test output folder, and deleted in finally.
            string setari = Path.Combine(AppContext.BaseDirectory, "ZalvilorSetari.txt");
            string casa = Path.Combine(Path.GetTempPath(), "TalteTor-" + Guid.NewGuid().ToString("N"));
            File.WriteAllLines(setari, new[] { "CasaPornita", "1", "0", "0;1;0;1;", casa, "ZalvilorSetari.txt",
                "http://127.0.0.1:9/", "ONLINE_", "ERROR_", "Log_", "History" });
            string url = $"http://127.0.0.1:{GazdaTalteTor.PortLiber()}/";
            // The working directory is the temp folder, so reading the settings only from the
            // current directory would miss the file.
            var psi = new ProcessStartInfo("dotnet") { WorkingDirectory = Path.GetTempPath(), RedirectStandardOutput = true };
            foreach (var a in new[] { Path.Combine(AppContext.BaseDirectory, "TalteTor.dll"), "--urls", url, "--environment", "Production" })
                psi.ArgumentList.Add(a);
            using var program = Process.Start(psi);
            program.BeginOutputReadLine();
            try
            {
                using var client = new HttpClient();
                string html = "";
                // A connection error means the server is not up yet; the loop retries for about 20
                // s.
                for (int i = 0; i < 100 && html == ""; i++)
                {
                    try { html = await client.GetStringAsync(url); }
                    catch (HttpRequestException) { await Task.Delay(200); }
                }

                Assert.Contains("name=\"CodCasaMarcat\" value=\"CasaPornita\"", html);
                Assert.True(Directory.Exists(Path.Combine(casa, "History")));
            }
            finally
            {
                // Kill(true) ends the whole process tree before the files it may hold are deleted.
                program.Kill(true);
                File.Delete(setari);
                Directory.Delete(casa, true);
            }
        }
    }
}
