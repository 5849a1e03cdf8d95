namespace PriroRel.Models
{
    /// <summary>
    /// Titolo di viaggio (biglietto o abbonamento)
    /// </summary>
    public class MyTitolo
    {
        /// <summary>
        /// Identifica il titolo presso il server
        /// </summary>
        public int Id { get; set; }
        public string Descrizione { get; set; }
        public decimal Costo { get; set; }
        public string DescTariffa { get; set; }
        /// <summary>
        /// "A" per gli abbonamenti
        /// </summary>
        public string FlgTitolo { get; set; }
        /// <summary>
        /// "1" se l'abbonamento vale per una linea di un'azienda, "S" per l'intera rete
        /// </summary>
        public string FlgInteraRete { get; set; }

        public void CopyFrom(ref MyTitolo titolo)
        {
            Id = titolo.Id;
            Descrizione = titolo.Descrizione;
            Costo = titolo.Costo;
            DescTariffa = titolo.DescTariffa;
            FlgTitolo = titolo.FlgTitolo;
            FlgInteraRete = titolo.FlgInteraRete;
        }
    }
}
