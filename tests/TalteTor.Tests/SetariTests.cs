/*
 * Covers saving settings through the home page form and the SetariManagement write and read round
 * trip. Both tests write ZalvilorSetari.txt to the temporary path that GazdaTalteTor put in
 * NumeFisierSetari. Both also show that LinieComanda is rebuilt from User and Parola as
 * 0;User;Parola;1; instead of being taken as given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TalteTor.Pages.Models;
using Xunit;

namespace TalteTor.Tests
{
    public class SetariTests
    {
        [Fact]
        public async Task PaginaArataSetarileSiLeSalveaza()
        {
            using var gazda = new GazdaTalteTor();
            var client = gazda.CreateClient();

            string html = await client.GetStringAsync("/");
            Assert.Contains("name=\"CodCasaMarcat\" value=\"CasaTest\"", html);
            Assert.Contains("name=\"SubfolderHistory\" value=\"History\"", html);

            string folderNou = Path.Combine(gazda.Folder, "Casa2");
            string fisierSetari = Path.Combine(gazda.Folder, "ZalvilorSetari.txt");
            string url = SetariStrings.UrlZalvilorToRedirect;
            // The antiforgery token is scraped from the rendered form, because Razor Pages reject
            // POSTs without it. LinieComanda is sent as ignorata and must come back rebuilt.
            // SubfolderHistory becomes Istoric, so the test can see it created under the new
            // folder.
            var formular = new Dictionary<string, string>
            {
                ["__RequestVerificationToken"] = Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value,
                ["CodCasaMarcat"] = "Casa7",
                ["User"] = "operator",
                ["Parola"] = "secret",
                ["LinieComanda"] = "ignorata",
                ["FolderCasaMarcat"] = folderNou,
                ["NumeFisierSetari"] = fisierSetari,
                ["UrlZalvilorToRedirect"] = url,
                ["PrefixNumeFisierCasaMarcat"] = "ONLINE_",
                ["PrefixNumeFisierEroare"] = "ERROR_",
                ["PrefixNumeFisierLog"] = "Log_",
                ["SubfolderHistory"] = "Istoric"
            };
            var raspuns = await client.PostAsync("/?handler=Setari", new FormUrlEncodedContent(formular));
            raspuns.EnsureSuccessStatusCode();

            // The saved file holds one value per line in this fixed order.
            Assert.Equal(new[] { "Casa7", "operator", "secret", "0;operator;secret;1;", folderNou, fisierSetari, url,
                "ONLINE_", "ERROR_", "Log_", "Istoric" }, File.ReadAllLines(fisierSetari));
            Assert.True(Directory.Exists(Path.Combine(folderNou, "Istoric")));
            Assert.Contains("name=\"LinieComanda\" value=\"0;operator;secret;1;\"", await raspuns.Content.ReadAsStringAsync());
        }

        [Fact]
        public void SetarileScriseSuntCititeInapoiDupaRepornire()
        {
            using var gazda = new GazdaTalteTor();
            SetariStrings.User = "operator";
            SetariStrings.PrefixNumeFisierLog = "Jurnal_";
            SetariStrings.SubfolderHistory = "Istoric";
            new SetariManagement().WriteSetari();
            var scrise = Valori();
            var cititor = new SetariManagement();
            // Every static property is overwritten, so the equality below proves that ReadSetari
            // restored each value from the file.
            foreach (var p in typeof(SetariStrings).GetProperties())
                p.SetValue(null, "altceva");

            cititor.ReadSetari();

            Assert.Equal(scrise, Valori());
            // Parola kept the 0 set by GazdaTalteTor, so the rebuilt line is 0;operator;0;1;.
            Assert.Equal("0;operator;0;1;", SetariStrings.LinieComanda);
        }

        /// <summary>
        /// Takes a snapshot of every static SetariStrings property value.
        /// </summary>
        static object[] Valori() => Array.ConvertAll(typeof(SetariStrings).GetProperties(), p => p.GetValue(null));
    }
}
