using System;

namespace PriroRel.Models
{
    /// <summary>
    /// Dati di un accertamento da pagare
    /// </summary>
    public class MyDatiVerbale
    {
        public string NumeroVerbale { get; set; }
        /// <summary>
        /// Un accertamento si paga entro sette giorni dalla sua data
        /// </summary>
        public DateTime MinimaData { get; set; } = DateTime.Today.AddDays(-7);
        public DateTime MassimaData { get; set; } = DateTime.Today;
        public string NomeCognomeContravvenzionato { get; set; }
        public string Societa { get; set; }
        public decimal Importo { get; set; }
        public string EmailInvioRicevuta { get; set; }
    }
}
