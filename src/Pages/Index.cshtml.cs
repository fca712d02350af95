/*
 * Shows and edits the process-wide settings held in SetariStrings. A GET copies every static value
 * into the bound form properties. The POST handler writes the submitted values back into the
 * statics, creates the cash-register folder and its history subfolder when they change, calls
 * WriteSetari and redirects to a fresh GET, so the form reloads what is now in memory. Because the
 * statics are shared, a saved change is seen at once by later requests and by DialogCuZalvilor.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.Logging;
using System;
using Microsoft.AspNetCore.Mvc.Rendering;

using System.ComponentModel.DataAnnotations;
using TalteTor.Pages.Models;
using Microsoft.AspNetCore.Http;
using System.IO;
using System.Net.Http;

using System.Text.Json;

namespace TalteTor.Pages
{
    [Produces("application/json")]
    public class IndexModel : PageModel
    {
        private readonly ILogger _logger;

        [BindProperty]
        public string CodCasaMarcat { get; set; }

        [BindProperty]
        public string User { get; set; }

        [BindProperty]
        public string Parola { get; set; }

        [BindProperty]
        public string LinieComanda { get; set; }

        [BindProperty]
        public string FolderCasaMarcat { get; set; }

        [BindProperty]
        public string NumeFisierSetari { get; set; }

        [BindProperty]
        public string UrlZalvilorToRedirect { get; set; }

        [BindProperty]
        public string PrefixNumeFisierCasaMarcat { get; set; }


        [BindProperty]
        public string PrefixNumeFisierEroare { get; set; }

        [BindProperty]
        public string PrefixNumeFisierLog { get; set; }

        [BindProperty]
        public string SubfolderHistory { get; set; }

        public IndexModel(ILogger<IndexModel> logger)
        {
            _logger = logger;
        }

        public IActionResult OnGet()
        {
            CodCasaMarcat = SetariStrings.CodCasaMarcat;
            User = SetariStrings.User;
            Parola = SetariStrings.Parola;
            LinieComanda = SetariStrings.LinieComanda;
            FolderCasaMarcat = SetariStrings.FolderCasaMarcat;
            NumeFisierSetari = SetariStrings.NumeFisierSetari;
            UrlZalvilorToRedirect = SetariStrings.UrlZalvilorToRedirect;
            PrefixNumeFisierCasaMarcat = SetariStrings.PrefixNumeFisierCasaMarcat;
            PrefixNumeFisierEroare = SetariStrings.PrefixNumeFisierEroare;
            PrefixNumeFisierLog = SetariStrings.PrefixNumeFisierLog;
            SubfolderHistory = SetariStrings.SubfolderHistory;

            return Page();
        }

        /// <summary>
        /// Razor Pages strips the Async suffix, so this runs for a POST with handler "Setari"; its
        /// parameters bind from form fields of the same names, not from the properties above.
        /// </summary>
        public IActionResult OnPostSetariAsync(string codCasaMarcat, string user, string parola, string linieComanda,
            string folderCasaMarcat, string numeFisierSetari, string urlZalvilorToRedirect,
            string prefixNumeFisierCasaMarcat, string prefixNumeFisierEroare, string subfolderHistory,
            string prefixNumeFisierLog)
        {
            SetariStrings.CodCasaMarcat = codCasaMarcat;
            SetariStrings.User = user;
            SetariStrings.Parola = parola;
            SetariStrings.LinieComanda = linieComanda;

            // The folder is created only when the submitted path differs, so an unchanged form
            // does not touch the disk; the new value is stored first so the history subfolder
            // below is combined with it.
            if(!SetariStrings.FolderCasaMarcat.Equals(folderCasaMarcat))
            {
                SetariStrings.FolderCasaMarcat = folderCasaMarcat;
                Directory.CreateDirectory(SetariStrings.FolderCasaMarcat);
            }

            SetariStrings.NumeFisierSetari = numeFisierSetari;
            SetariStrings.UrlZalvilorToRedirect = urlZalvilorToRedirect;
            SetariStrings.PrefixNumeFisierCasaMarcat = prefixNumeFisierCasaMarcat;
            SetariStrings.PrefixNumeFisierEroare = prefixNumeFisierEroare;
            SetariStrings.PrefixNumeFisierLog = prefixNumeFisierLog;

            if(!SetariStrings.SubfolderHistory.Equals(subfolderHistory))
            {
                SetariStrings.SubfolderHistory=subfolderHistory;
                // Combines with the already-updated folder path; CreateDirectory does nothing if
                // the folder already exists.
                Directory.CreateDirectory(Path.Combine(SetariStrings.FolderCasaMarcat, SetariStrings.SubfolderHistory));
            }

            // WriteSetari runs only after every static value above has been updated.
            SetariManagement sMgn = new SetariManagement();
            sMgn.WriteSetari();

            // Redirecting makes the browser reload the page with a GET, so a refresh does not
            // resubmit the form.
            return RedirectToPage("Index");
        }
    }
}
