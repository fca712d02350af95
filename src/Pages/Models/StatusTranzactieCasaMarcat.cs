/*
 * Codes the states of a cash register transaction as fixed integers.
 */
namespace TalteTor.Pages.Models
{
    public enum StatusTranzactieCasaMarcat
    {
        Netrimisa = 0,
        TrimisaLaCasaMarcat= 1,
        ProcesataCuSucces = 2,
        ProcesataCuEroare = 3,
        Anulata = 4
    }
}
