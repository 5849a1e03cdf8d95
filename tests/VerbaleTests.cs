/*
 * Drives a scripted session through the fine-payment flow. Each test logs in and sends text
 * commands (tap, type, back, screen, yes) through Esegui, then checks the returned text. The first
 * test covers the seven-day popup, date range, info page and a failed payment. The second walks
 * the form's validation messages, makes the server accept payments, pays, and checks that the same
 * number is then rejected.
 */
using Xunit;

namespace PriroRel.Tests
{
    public class VerbaleTests
    {
        /// <summary>
        /// Static because xUnit builds a new class instance per test; the prefix increment gives
        /// each test its own number (V1, V2, …).
        /// </summary>
        static int verbali;

        /// <summary>
        /// Fills every field; the company is typed as "aut", and the first test expects it shown as
        /// "Autolinee Nord".
        /// </summary>
        static string[] Compila(string numero) => new[] { "type entryNumeroVerbale " + numero, "type entryNomeCognomeContravvenzionato Anna Bianchi",
            "type entrySocieta aut", "type entryImporto 30.50", "type entryEmail anna@example.com", "type entryRipetiEmail anna@example.com" };

        [Fact]
        public void Verbale_InfoCompletamentoEPaginaDiPagamento()
        {
            var s = new Sessione();
            s.Accedi();
            var modulo = s.Esegui("tap StackOperazionePagamentoVerbali", "screen");
            Assert.Contains("== popup\nL’accertamento può essere pagato massimo entro i  sette giorni", modulo.Replace("\r", ""));
            // The date field defaults to today, with a range from seven days back to today.
            Assert.Contains($"[date entryDataVerbale] {DateTime.Today:dd-MM-yyyy} ({DateTime.Today.AddDays(-7):dd-MM-yyyy} .. {DateTime.Today:dd-MM-yyyy})", modulo);
            var info = s.Esegui("tap OK", "toolbar 0", "screen");
            Assert.Contains("Inserisci i dati riportati sull'accertamento.\nLa ricevuta arriva", info.Replace("\r", ""));
            // "back" leaves the info page before the form is filled.
            var compilato = s.Esegui(new[] { "back" }.Concat(Compila("V" + ++verbali)).Append("screen").ToArray());
            Assert.Contains("[entry entrySocieta] Società: Autolinee Nord", compilato);
            var pagamento = s.Esegui("tap Paga");
            Assert.Contains("[attendere] Sto memorizzando i dati...", pagamento);
            Assert.Contains("/pagamento/PagamentoKO: Pagamento non riuscito", pagamento);
        }

        [Fact]
        public void Verbale_ControlliDelModuloEGiaPagato()
        {
            var s = new Sessione();
            s.Accedi();
            string numero = "V" + ++verbali;
            s.Esegui(new[] { "tap StackOperazionePagamentoVerbali", "tap OK" }.Concat(Compila(numero)).ToArray());
            // The trailing space types a blank number, so the required-field check fires.
            Assert.Contains("[toast] I campi sono obbligatori.", s.Esegui("type entryNumeroVerbale  ", "tap Paga"));
            // Each step restores the field broken in the previous step, so only one error is
            // present at a time.
            Assert.Contains("[toast] Gli indirizzi email non coincidono.", s.Esegui("type entryNumeroVerbale " + numero, "type entryRipetiEmail altra@example.com", "tap Paga"));
            Assert.Contains("[toast] Campo/i email non valido.", s.Esegui("type entryEmail anna@example", "type entryRipetiEmail anna@example", "tap Paga"));
            Assert.Contains("[toast] Società non riconosciuta.", s.Esegui("type entryEmail anna@example.com", "type entryRipetiEmail anna@example.com", "type entrySocieta Altra", "tap Paga"));
            Assert.Contains("[toast] Importo non valido.", s.Esegui("type entrySocieta Autolinee Nord", "type entryImporto 0", "tap Paga"));

            Server.Archivio.AccettaPagamenti = true;
            var pagato = s.Esegui("type entryImporto 30.50", "tap Paga");
            Assert.Contains("/pagamento/PagamentoOK: Pagamento riuscito.", pagato);
            Assert.Contains("[avviso] INFO: Pagamento avvenuto con successo", pagato);
            var dopo = s.Esegui("yes", "screen");
            Assert.Contains("== Benvenuto", dopo);
            Assert.Contains("Mario Rossi", dopo);

            // Reopening shows an empty number field, and paying an already used number again gets
            // a rejection.
            var ripetuto = s.Esegui(new[] { "tap StackOperazionePagamentoVerbali", "screen", "tap OK" }.Concat(Compila(numero)).Append("tap Paga").ToArray());
            Assert.Contains("[entry entryNumeroVerbale] Numero accertamento: \n", ripetuto.Replace("\r", ""));
            Assert.Contains("[toast] L'accertamento risulta già pagato.", ripetuto);
        }
    }
}
