/*
 * Holds one cash-register transaction as serialized to JSON for the status post: its id, file
 * path, command lines, first line, error text and status.
 */
using System;
using System.Collections.Generic;

namespace TalteTor.Pages.Models
{
    public class FisierDialogCasaMarcat
    {
        public string CodCasaMarcat { get; set; }

        public Guid TranzactieId { get; set; }

        public string NumeFisier { get; set; }
        
        public string PrimaLinieDeschidereBon { get; set; }

        public List<string> ListaComenzi { get; set; }

        public string Eroare { get; set; }

        public StatusTranzactieCasaMarcat StatusTranzactie { get; set; }
    }

    
}
