/*
 * Checks that the ServiceB hosted service runs only in Development. There, a posted receipt gets a
 * simulated result file in History. Its first line, 0;simulat; or 1;simulat;, selects
 * ProcesataCuSucces or ProcesataCuEroare, and its second line is reported as Eroare.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using TalteTor.Pages.Models;
using TalteTor.Services;
using Xunit;

namespace TalteTor.Tests
{
    public class ServiceBTests
    {
        [Fact]
        public async Task InDevelopmentSimulatorulDaRezultatulBonului()
        {
            using var gazda = new GazdaTalteTor("Development");
            Guid id = Guid.NewGuid();

            (await gazda.CreateClient().GetAsync($"/PostTranzactie?tranzactieId={id}&comenzi=%5B%221%3Ba%22%5D")).EnsureSuccessStatusCode();

            // Skips the first TrimisaLaCasaMarcat report and waits for the one that carries the
            // simulated result.
            var s = gazda.AsteaptaStatus(id, f => f.StatusTranzactie != StatusTranzactieCasaMarcat.TrimisaLaCasaMarcat);
            var rezultat = File.ReadAllLines(Path.Combine(gazda.FolderHistory, "ERROR_" + id.ToString("N") + ".txt"));
            Assert.Contains(rezultat[0], new[] { "0;simulat;", "1;simulat;" });
            var asteptat = rezultat[0] == "0;simulat;" ? StatusTranzactieCasaMarcat.ProcesataCuSucces : StatusTranzactieCasaMarcat.ProcesataCuEroare;
            Assert.Equal((asteptat, rezultat[1]), (s.StatusTranzactie, s.Eroare));
        }

        [Fact]
        public void AfaraDinDevelopmentSimulatorulNuPorneste()
        {
            using var gazda = new GazdaTalteTor();

            // Reading Services still builds the host, so this checks the registrations Production
            // actually uses.
            Assert.DoesNotContain(gazda.Services.GetServices<IHostedService>(), s => s is ServiceB);
        }
    }
}
