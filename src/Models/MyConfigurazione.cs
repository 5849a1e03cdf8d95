/*
 * Holds the app's configuration as Servizi reads it from the server into VG.configurazione. It
 * covers headings and URLs for timetables, routes, notices and staff pages, texts for the info and
 * payment screens, and the companies used for subscriptions and fines. Newtonsoft fills each
 * property by matching its name to a key in the reply, so a renamed property is simply left null.
 */
namespace PriroRel.Models
{
    /// <summary>
    /// Configurazione dell'app, letta dal server all'avvio
    /// </summary>
    public class MyConfigurazione
    {
        public string intestazioneOrari { get; set; }
        public string urlOrari { get; set; }
        public string intestazionePercorsiOrari { get; set; }
        public string urlPercorsiOrari { get; set; }
        public string intestazioneAvvisi { get; set; }
        public string urlAvvisi { get; set; }
        public string intestazioneDipendenti { get; set; }
        public string urlDipendenti { get; set; }
        public string testoInfoSelezionaTitolo { get; set; }
        /// <summary>
        /// Società per gli abbonamenti di linea, separate da ';'
        /// </summary>
        public string societaAcquistoAbbonamento { get; set; }
        public string testoInfoAcquistoAbbonamenti { get; set; }
        public string urlPaginaPagamentoBiglietti { get; set; }
        public string urlPaginaPagamentoVerbali { get; set; }
        public string descrizioneAreaStampaPrenotazione { get; set; }
        public string descrizioneLineaAbbonamentoArea1 { get; set; }
        public string descrizioneLineaAbbonamentoArea2 { get; set; }
        public string footerStampaBiglietto { get; set; }
        public string societaPagamentoVerbale { get; set; }
        public string testoInfoPagamentoVerbali { get; set; }
    }
}
