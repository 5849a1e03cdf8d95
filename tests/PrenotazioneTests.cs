/*
 * These tests run bookings end to end against the in-process server, and they also read and edit
 * its store, Server.Archivio, directly. Sessione resets AccettaPagamenti to false, so a payment
 * redirects to PagamentoKO unless a test sets the flag after creating its session. Archivio.Dati
 * is shared by every later session, so tests that change titles or configuration undo the change
 * in a finally block.
 */
using System.Text.Json.Nodes;
using PriroRel.Models;
using Xunit;

namespace PriroRel.Tests
{
    public class PrenotazioneTests
    {
        [Fact]
        public void Biglietto_NonPagatoMostraLaPaginaDiPagamento()
        {
            var s = new Sessione();
            s.Accedi();
            // Row 0 of the title list is the 90-minute ticket; choosing it stores the booking
            // under a loading dialog and then opens the payment page.
            var elenco = s.Esegui("tap StackOperazionePrenota", "screen");
            Assert.Contains("I biglietti valgono dal momento dell'acquisto.", elenco);
            Assert.Contains("0: (bus_ticket.png) | Biglietto urbano 90 minuti", elenco);
            var pagamento = s.Esegui("row listaTitoliDiViaggio 0", "screen");
            Assert.Contains("[attendere] Sto memorizzando la prenotazione...", pagamento);
            Assert.Contains("/pagamento/PagamentoKO: Pagamento non riuscito", pagamento);
            Assert.Contains("==  Pagamento", pagamento);
        }

        [Fact]
        public void Biglietto_PagatoMostraRicevutaQrEConteggio()
        {
            var s = new Sessione();
            s.Accedi();
            // The flag is set after Accedi because the Sessione constructor clears it. The server
            // then marks the booking paid with series W and the next progressive number, which the
            // W/ pattern checks.
            Server.Archivio.AccettaPagamenti = true;
            var ricevuta = s.Esegui("tap StackOperazionePrenota", "row listaTitoliDiViaggio 1", "screen");
            Assert.Contains("Prenotazione effettuata con successo", ricevuta);
            Assert.Contains("Biglietto giornaliero", ricevuta);
            Assert.Contains("Ora validità:", ricevuta);
            Assert.Matches(@"\nW/\d+", ricevuta);
            // Two values are accepted because a minute boundary can pass between the booking and
            // the printing of the time left.
            Assert.Matches(@"\n(1g 00h 00m|23h 59m)", ricevuta);
            // The block characters are the printed QR matrix; an invalid booking shows the
            // qrCodeNonValido image instead.
            Assert.Contains("██████████████", ricevuta);
            Assert.DoesNotContain("[image qrCodeNonValido]", ricevuta);
        }

        [Fact]
        public void Storico_MostraLePagateSegnaLeScaduteEApreLaRicevuta()
        {
            var s = new Sessione();
            s.Accedi();
            Server.Archivio.AccettaPagamenti = true;
            // This buys the 90-minute ticket and then the daily one, backing out of each receipt
            // and then of the title list.
            s.Esegui("tap StackOperazionePrenota", "row listaTitoliDiViaggio 0", "back", "row listaTitoliDiViaggio 1", "back", "back");
            var scaduto = Server.Archivio.Prenotazioni.Values.Last(p => (string)p["Titolo"]["Descrizione"] == "Biglietto urbano 90 minuti");
            // Editing the stored JsonObject expires that booking on the server, so the next
            // history request returns it ending yesterday.
            scaduto["DataFineVal"] = DateTime.Today.AddDays(-1);

            var storico = s.Esegui("tap StackOperazioneStoricoPrenotazione", "screen");
            // The server lists paid bookings newest first, so the daily ticket is row 0.
            // qrCode.png marks a valid booking and qrCode_error.png an expired one.
            Assert.Matches(@"0: \(bus_ticket.png\) \| Biglietto giornaliero \| Costo: € 4.00 \| Acquistato il: .* \| \(qrCode.png\)", storico);
            Assert.Matches(@"1: \(bus_ticket.png\) \| Biglietto urbano 90 minuti .* \| \(qrCode_error.png\)", storico);
            var ricevuta = s.Esegui("row listaStoricoPrenotazioni 1", "screen");
            Assert.Contains("Prenotazione scaduta", ricevuta);
            Assert.Contains("[image qrCodeNonValido]", ricevuta);
            Assert.DoesNotContain("Prenotazione effettuata con successo", ricevuta);

            // Back from a receipt, the history still marks a booking that expires meanwhile
            s.Esegui("back", "row listaStoricoPrenotazioni 0", "back");
            // VG.datiPrenotazione now holds row 0, the booking opened last; expiring it there is
            // expected to change that row's icon on the next print.
            VG.datiPrenotazione.DataFineVal = DateTime.Today.AddDays(-1);
            Assert.Matches(@"0: \(bus_ticket.png\) \| Biglietto giornaliero .* \| \(qrCode_error.png\)", s.Esegui("screen"));
        }

        [Fact]
        public void Abbonamento_DiLineaControllaIlModuloEVaAlPagamento()
        {
            var s = new Sessione();
            s.Accedi();
            var modulo = s.Esegui("tap StackOperazionePrenota", "row listaTitoliDiViaggio 2", "screen");
            Assert.Contains("== Abbonamento mensile di linea", modulo);
            // The options come from the configuration string split at semicolons (the finally
            // block further down restores Autolinee Nord;Autolinee Sud), so index 1 picks
            // Autolinee Sud.
            Assert.Contains("[picker PickerSocieta] Autolinee Nord (0: Autolinee Nord, 1: Autolinee Sud)", modulo);
            // With entryLinea still empty, the missing-field toast comes first; after that a month
            // of 13 gives the format error and a past month gives the period error.
            Assert.Contains("[toast] I campi sono obbligatori.", s.Esegui("type entryNumeroTessera T1", "type entryNomeTitolareTessera Anna Bianchi", "type entryMeseAnno 01/2027", "tap Prenota"));
            Assert.Contains("[toast] Controlla il formato del mese/anno.", s.Esegui("type entryLinea 12", "type entryMeseAnno 13/2027", "tap Prenota"));
            Assert.Contains("[toast] Il periodo di validità non è corretto.", s.Esegui("type entryMeseAnno 01/2020", "tap Prenota"));
            Server.Archivio.AccettaPagamenti = true;
            var ricevuta = s.Esegui("type entryMeseAnno " + DateTime.Today.AddMonths(1).ToString("MM/yyyy"), "pick PickerSocieta 1", "tap Prenota", "screen");
            // The expected end is the last day of the chosen month: 03/2027 gives 1 March plus one
            // month minus one day, which is 31/03/2027. That month lies ahead, so the booking is
            // not yet valid.
            var fine = new DateTime(DateTime.Today.AddMonths(1).Year, DateTime.Today.AddMonths(1).Month, 1).AddMonths(1).AddDays(-1);
            Assert.Contains("Fine validità:\n" + fine.ToString("dd/MM/yyyy"), ricevuta.Replace("\r", ""));
            Assert.Contains("Anna Bianchi", ricevuta);
            Assert.Contains("Autolinee Sud", ricevuta);
            Assert.Contains("Prenotazione non ancora valida", ricevuta);
        }

        [Fact]
        public void Abbonamento_DiLineaSenzaSocietaInConfigurazioneVaAlPagamento()
        {
            var conf = Server.Archivio.Dati["configurazione"];
            // An empty company list must not raise an error; the form is still accepted and
            // reaches payment, which fails because payments are off.
            conf["societaAcquistoAbbonamento"] = "";
            try
            {
                var s = new Sessione();
                s.Accedi();
                var uscita = s.Esegui("tap StackOperazionePrenota", "row listaTitoliDiViaggio 2", "type entryNumeroTessera T1", "type entryNomeTitolareTessera Anna Bianchi",
                    "type entryLinea 12", "type entryMeseAnno " + DateTime.Today.AddMonths(1).ToString("MM/yyyy"), "tap Prenota", "screen");
                Assert.DoesNotContain("ERRORE", uscita);
                Assert.Contains("/pagamento/PagamentoKO: Pagamento non riuscito", uscita);
            }
            finally { conf["societaAcquistoAbbonamento"] = "Autolinee Nord;Autolinee Sud"; }
        }

        [Fact]
        public void Abbonamento_TipoValiditaSconosciutoSiFerma()
        {
            var titoli = Server.Archivio.Dati["titoli"].AsArray();
            // The new title is appended after the existing ones, so it is row 4. FlgTitolo A makes
            // it a subscription, and the FlgInteraRete value X is expected to match no validity
            // type.
            titoli.Add(JsonNode.Parse("{\"Id\":99,\"Descrizione\":\"Abbonamento sconosciuto\",\"Costo\":1,\"FlgTitolo\":\"A\",\"FlgInteraRete\":\"X\"}"));
            try
            {
                var s = new Sessione();
                s.Accedi();
                var uscita = s.Esegui("tap StackOperazionePrenota", "row listaTitoliDiViaggio 4", "screen");
                // The app is expected to show a toast and stay on the title list instead of
                // opening a form.
                Assert.Contains("[toast] Tipo validità dell'abbonamento non riconosciuto.", uscita);
                Assert.Contains("Seleziona titolo di viaggio", uscita);
            }
            finally { titoli.RemoveAt(titoli.Count - 1); }
        }
    }
}
