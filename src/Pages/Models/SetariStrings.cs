/*
 * Keeps the settings as mutable statics shared by every page, service and request in the process,
 * and builds transaction file names from the configured prefixes.
 */
using System;

namespace TalteTor.Pages.Models
{
    public static class SetariStrings
    {
        public static string CodCasaMarcat { get; set; }
        public static string User { get; set; }
        public static string Parola { get; set; }
        public static string LinieComanda { get; set; }
        public static string FolderCasaMarcat { get; set; }
        public static string NumeFisierSetari { get; set; }
        public static string UrlZalvilorToRedirect { get; set; }
        public static string PrefixNumeFisierCasaMarcat { get; set; }

        public static string PrefixNumeFisierEroare { get; set; }

        public static string SubfolderHistory { get; set; }

        public static string PrefixNumeFisierLog { get; set; }

        public static string GetNumeFisier(Guid tranzactieId)
        {
            // The "N" format gives 32 hex digits without hyphens, so prefix "ONLINE_" yields
            // "ONLINE_" plus those digits; no extension is added, callers append ".txt" or "*".
            string numeFinalFisier = $"{SetariStrings.PrefixNumeFisierCasaMarcat}{tranzactieId.ToString("N")}";

            return numeFinalFisier;
        }

        public static string GetNumeFisierEroare(Guid tranzactieId)
        {
            string numeFinalFisier = $"{SetariStrings.PrefixNumeFisierEroare}{tranzactieId.ToString("N")}";
            return numeFinalFisier;
        }

    }
}
