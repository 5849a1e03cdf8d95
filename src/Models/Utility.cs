using System.Text.RegularExpressions;

namespace PriroRel.Models
{
    public static class Utility
    {
        /// <summary>
        /// Vero per un indirizzo nella forma nome@dominio.estensione
        /// </summary>
        public static bool ValidaIndirizzoEmail(string indirizzo)
        {
            return indirizzo != null && Regex.IsMatch(indirizzo, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }
    }
}
