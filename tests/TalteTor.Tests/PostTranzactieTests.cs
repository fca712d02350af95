/*
 * Drives /PostTranzactie through the in-memory host. The receipt file is named ONLINE_ plus the id
 * without dashes, and its first line is LinieComanda. The tests check that a TrimisaLaCasaMarcat
 * report reaches the listener, that an existing file or a result already in History blocks the
 * write, that an unreachable report URL leads to a log entry, and that a request without comenzi
 * gets the error page.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using TalteTor.Pages;
using TalteTor.Pages.Models;
using Xunit;

namespace TalteTor.Tests
{
    public class PostTranzactieTests
    {
        [Fact]
        public async Task BonulEsteScrisInFolderulCaseiSiRaportat()
        {
            using var gazda = new GazdaTalteTor();
            var client = gazda.CreateClient();
            // The model is built directly only to borrow its sample JSON. Its ListaComenzi is sent
            // back as the JSON-encoded comenzi query value.
            var exemplu = JsonSerializer.Deserialize<FisierDialogCasaMarcat>(
                new PostTranzactieModel(NullLoggerFactory.Instance).getScriptFile());
            Guid id = Guid.NewGuid();
            string url = $"/PostTranzactie?tranzactieId={id}&comenzi={Uri.EscapeDataString(JsonSerializer.Serialize(exemplu.ListaComenzi))}";
            string fisier = Path.Combine(gazda.FolderCasaMarcat, "ONLINE_" + id.ToString("N") + ".txt");
            var continut = new[] { "0;1;0;1;" }.Concat(exemplu.ListaComenzi).ToArray();

            (await client.GetAsync(url)).EnsureSuccessStatusCode();

            Assert.Equal(continut, File.ReadAllLines(fisier));
            // Any report for this id is accepted; only its status and cash register code are
            // checked.
            var status = gazda.AsteaptaStatus(id, f => true);
            Assert.Equal(StatusTranzactieCasaMarcat.TrimisaLaCasaMarcat, status.StatusTranzactie);
            Assert.Equal("CasaTest", status.CodCasaMarcat);

            // un fisier deja existent ramane cum este, in afara de suprascrieFisierul=true
            File.WriteAllText(fisier, "neschimbat");
            await client.GetAsync(url);
            Assert.Equal("neschimbat", File.ReadAllText(fisier));
            await client.GetAsync(url + "&suprascrieFisierul=true");
            Assert.Equal(continut, File.ReadAllLines(fisier));
        }

        [Fact]
        public async Task TranzactiaCuRezultatInHistoryNuEsteRetrimisa()
        {
            using var gazda = new GazdaTalteTor();
            var client = gazda.CreateClient();
            Guid id = Guid.NewGuid();
            // CreateClient above has already built the host, so History exists here. An ERROR_
            // result with the same id must stop a new ONLINE_ file from being written for the JSON
            // array ["1;a"].
            File.WriteAllText(Path.Combine(gazda.FolderHistory, "ERROR_" + id.ToString("N") + ".txt"), "0;");

            (await client.GetAsync($"/PostTranzactie?tranzactieId={id}&comenzi=%5B%221%3Ba%22%5D")).EnsureSuccessStatusCode();

            Assert.False(File.Exists(Path.Combine(gazda.FolderCasaMarcat, "ONLINE_" + id.ToString("N") + ".txt")));
        }

        [Fact]
        public async Task StatusulCareNuAjungeLaZalvilorEsteJurnalizat()
        {
            using var gazda = new GazdaTalteTor();
            // Redirects reports to a free port that has no listener, so the POST fails and the
            // program is expected to log an EROARE - line in today's file.
            SetariStrings.UrlZalvilorToRedirect = $"http://127.0.0.1:{GazdaTalteTor.PortLiber()}/CasaMarcat/UpdateStateFromLocal";
            string jurnal = Path.Combine(gazda.Folder, "ZalvilorLogs", "ZalvilorLog-" + DateTime.Now.ToString("yyyyMMdd") + ".txt");

            (await gazda.CreateClient().GetAsync($"/PostTranzactie?tranzactieId={Guid.NewGuid()}&comenzi=%5B%221%3Ba%22%5D")).EnsureSuccessStatusCode();

            GazdaTalteTor.Asteapta(() => JurnalTests.Citeste(jurnal).Contains("EROARE - "));
            Assert.Contains("EROARE - ", JurnalTests.Citeste(jurnal));
        }

        [Fact]
        public async Task CerereaFaraComenziAjungePePaginaDeEroare()
        {
            using var gazda = new GazdaTalteTor();

            // Without a comenzi parameter the request is expected to fail with 500 and show the
            // Production error page with its Request ID.
            var raspuns = await gazda.CreateClient().GetAsync("/PostTranzactie?tranzactieId=" + Guid.NewGuid());

            Assert.Equal(HttpStatusCode.InternalServerError, raspuns.StatusCode);
            Assert.Contains("Request ID:", await raspuns.Content.ReadAsStringAsync());
        }
    }
}
