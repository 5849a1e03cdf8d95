/*
 * Carries one booking between the app and the server: who booked, which ticket, the subscription
 * details, validity and travel times, and identifiers such as GuidWeb. Servizi posts it and writes
 * the reply back onto it, and later loads it again by GuidWeb.
 */
using System;

namespace PriroRel.Models
{
    /// <summary>
    /// Dati di una prenotazione
    /// </summary>
    public class MyDatiPrenotazione : BaseModel
    {
        /// <summary>
        /// Both are created up front, so a new booking never starts with a null user or ticket.
        /// </summary>
        public MyUser Prenotato { get; set; } = new MyUser();
        public MyTitolo Titolo { get; set; } = new MyTitolo();
        public string Device { get; set; }
        public string Versione { get; set; }
        public string NumeroTessera { get; set; }
        public string DescLineaAbbonamento { get; set; }
        public string DescAziendaAbbonamento { get; set; }
        public DateTime DataInizioVal { get; set; }
        public DateTime DataFineVal { get; set; }
        public DateTime OraPartenza { get; set; }
        public DateTime OraArrivo { get; set; }
        public DateTime DataPrenotazione { get; set; }
        public string idCriptato { get; set; }
        public string GuidWeb { get; set; }
        public string Serie { get; set; }
        public int? N_Progressivo { get; set; }
        public bool FlgPagata { get; set; }

        bool _Scaduta;
        /// <summary>
        /// Only Scaduta raises PropertyChanged, so it is the only value a bound view follows as it
        /// changes.
        /// </summary>
        public bool Scaduta
        {
            get { return _Scaduta; }
            set { _Scaduta = value; OnPropertyChanged("Scaduta"); }
        }

        /// <summary>
        /// Svuota i dati propri dell'abbonamento
        /// </summary>
        public void ResetDatiAbbonamento()
        {
            NumeroTessera = null;
            DescLineaAbbonamento = null;
            DescAziendaAbbonamento = null;
            // DataFineVal is left as it was; only the start date goes back to DateTime.MinValue.
            DataInizioVal = default(DateTime);
        }
    }
}
