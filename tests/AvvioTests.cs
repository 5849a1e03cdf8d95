/*
 * These tests check start-up and navigation on a freshly started app driven through Sessione,
 * which sends host commands such as menu, screen, back, yes and no. Each call returns only the
 * output printed since the previous call. Menu indices differ before and after sign-in, so each
 * assertion pairs the index it sends with the entry it expects.
 */
using Plugin.Connectivity;
using Xunit;

namespace PriroRel.Tests
{
    public class AvvioTests
    {
        [Fact]
        public void Avvio_RiempieIlMenuOspite()
        {
            var s = new Sessione();
            var menu = s.Esegui("menu");
            Assert.Contains("0: Home", menu);
            Assert.Contains("3: Orari", menu);
            Assert.Contains("7: Esci", menu);
            Assert.Contains("[entry email]", s.Esegui("screen"));
        }

        [Fact]
        public void Avvio_SenzaConfigurazioneChiudeLApp()
        {
            // The address is not the in-process server's, so loading the configuration is expected
            // to fail; the app warns, and once the warning is confirmed with yes it closes.
            var s = new Sessione("http://127.0.0.1:9/");
            Assert.Contains("[avviso] Impossibile continuare!", s.Esegui());
            Assert.Contains("[app chiusa]", s.Esegui("yes"));
        }

        [Fact]
        public void Connessione_CadutaERitornoMostranoUnToast()
        {
            var s = new Sessione();
            // A field-like event keeps its handlers in a private field of the same name, read here
            // by reflection. CrossConnectivity.Current is static, so handlers from earlier
            // sessions stay subscribed, and the last one is taken as this session's.
            var evento = (MulticastDelegate)CrossConnectivity.Current.GetType().GetField("ConnectivityChanged", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(CrossConnectivity.Current);
            var handler = evento.GetInvocationList().Last();
            handler.DynamicInvoke(null, new Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs { IsConnected = false });
            handler.DynamicInvoke(null, new Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs { IsConnected = true });
            // With no commands this only collects the two toasts the handler calls printed.
            var uscita = s.Esegui();
            Assert.Contains("[toast] Errore: connessione disabilitata.", uscita);
            Assert.Contains("[toast] Connessione ristabilita.", uscita);
        }

        [Fact]
        public void Menu_OgniVoceApreLaSuaPaginaOIlSuoLink()
        {
            var s = new Sessione();
            Assert.Contains("== Registrati", s.Esegui("menu 1", "screen"));
            Assert.Contains("== Recupera password", s.Esegui("menu 2", "screen"));
            Assert.Contains("== Home", s.Esegui("menu 0", "screen"));
            var link = s.Esegui("menu 3", "menu 4", "menu 5", "menu 6");
            Assert.Contains("[browser] https://example.com/orari", link);
            Assert.Contains("[browser] https://example.com/percorsi", link);
            Assert.Contains("[browser] https://example.com/avvisi", link);
            Assert.Contains("[browser] https://example.com/dipendenti", link);

            // After sign-in the menu shifts: 1 opens Prenota instead of Registrati, and the staff
            // link is reached at 8.
            s.Accedi();
            Assert.Contains("== Prenota", s.Esegui("menu 1", "screen"));
            Assert.Contains("== Storico Prenotazioni", s.Esegui("menu 2", "screen"));
            Assert.Contains("== Pagamento accertamenti", s.Esegui("menu 3", "screen"));
            Assert.Contains("== Recupera password", s.Esegui("menu 4", "screen"));
            Assert.Contains("[browser] https://example.com/dipendenti", s.Esegui("menu 8"));
        }

        [Fact]
        public void Uscita_DaEsciEDaBackSullaRadiceChiedeConferma()
        {
            var s = new Sessione();
            // Back on the root page and the Esci entry raise the same confirmation; answering no
            // keeps the app open.
            Assert.Contains("[avviso] Uscita: Vuoi veramente uscire dall'app?", s.Esegui("back"));
            Assert.DoesNotContain("[app chiusa]", s.Esegui("no"));
            Assert.Contains("[avviso] Uscita", s.Esegui("menu 7"));
            Assert.Contains("[app chiusa]", s.Esegui("yes"));
        }
    }
}
