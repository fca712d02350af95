/*
 * Posts a transaction as JSON to the configured endpoint and logs failures of the send instead of
 * rethrowing them.
 */
using TalteTor.Pages.Models;
using Microsoft.Extensions.Logging;
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace TalteTor.Shared
{
    public static class DialogCuZalvilor
    {
        private static HttpClient _httpClient = new HttpClient();

        public static void TrimiteStatusFisierLaZalvilor(FisierDialogCasaMarcat fDialog, ILogger logger)
        {
            // Overwrites the caller's object, so the code always comes from settings.
            fDialog.CodCasaMarcat = SetariStrings.CodCasaMarcat;

            string jsonString = JsonSerializer.Serialize<FisierDialogCasaMarcat>(fDialog);
            using var httpContent = new StringContent(jsonString, Encoding.UTF8, "application/json");

            try
            {
                // Blocks the calling thread until the reply arrives; a non-success status throws
                // and is logged at information level.
                using var response = _httpClient.PostAsync(SetariStrings.UrlZalvilorToRedirect, httpContent).GetAwaiter().GetResult();
                response.EnsureSuccessStatusCode();
            }
            catch (Exception ex)
            {
                logger.LogInformation("EROARE - " + ex.Message);
            }
        }

    }
}
