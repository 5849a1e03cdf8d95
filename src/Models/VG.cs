/*
 * Holds app-wide static state: the booked user, ticket and booking data, the loaded configuration,
 * and two lazily created view models. Both menu builders return a fresh collection on each call,
 * so changing one returned list leaves later calls untouched. Both read section titles from
 * configurazione, which must be assigned before either is called or they throw
 * NullReferenceException. The view model properties create a default instance on first read and
 * can be replaced through their setters. The backing fields are public too, so writing them
 * directly skips nothing but the lazy default.
 */
using PriroRel.Views;
using static PriroRel.Views.RootPageMaster;
using System.Collections.ObjectModel;

namespace PriroRel.Models
{
    /// <summary>
    /// Variabili Globali
    /// </summary>
    public static class VG
    {
        public static string basicUrl = "https://api.transit-app.example/";

        public static MyUser prenotato;
        public static MyTitolo titoloPrenotato;
        /// <summary>
        /// ScadenzaPrenotazioneConverter reads DataInizioVal, DataFineVal and OraArrivo from this
        /// object, so it must be set before that converter runs or the converter throws
        /// NullReferenceException.
        /// </summary>
        public static MyDatiPrenotazione datiPrenotazione;

        //Configurazione
        public static MyConfigurazione configurazione;


        /// <summary>
        /// Recupera da IU la voce di menu per l'utente non loggato
        /// </summary>
        public static ObservableCollection<RootPageMenuItem> GetMenuItemsNoLoggato()
        {

            // Ids run 0 to 7 in list order; the Orari, Percorsi, Avvisi, Dipendenti and Esci
            // entries leave TargetType null.
            return new ObservableCollection<RootPageMenuItem>(new[]
            {
                new RootPageMenuItem() { Id = 0, Icona = "home.png", Titolo="Home", TargetType=typeof(Login) },
                new RootPageMenuItem() { Id = 1, Icona = "registrazione.png", Titolo="Registrati", TargetType=typeof(Registrazione) },
                new RootPageMenuItem() { Id = 2, Icona = "password_menu.png", Titolo="Recupera password", TargetType=typeof(ResetPassword) },
                new RootPageMenuItem() { Id = 3, Icona = "clock_white.gif", Titolo=configurazione.intestazioneOrari },
                new RootPageMenuItem() { Id = 4, Icona = "percorsi.png", Titolo=configurazione.intestazionePercorsiOrari },
                new RootPageMenuItem() { Id = 5, Icona = "avvisi.png", Titolo=configurazione.intestazioneAvvisi },
                new RootPageMenuItem() { Id = 6, Icona = "user_white.png", Titolo=configurazione.intestazioneDipendenti },
                new RootPageMenuItem() { Id = 7, Icona = "exit.png", Titolo="Esci" }
            });
        }


        /// <summary>
        /// Recupera da IU la voce di menu per l'utente loggato
        /// </summary>
        public static ObservableCollection<RootPageMenuItem> GetMenuItemsLoggato()
        {

            // The logged-in list inserts Prenota, Storico Prenotazioni and Pagamento accertamenti,
            // shifting the shared entries. Recupera password is Id 4 here but Id 2 in the
            // logged-out list, so an Id only identifies an entry together with the list it came
            // from.
            return new ObservableCollection<RootPageMenuItem>(new[]
            {
                new RootPageMenuItem() { Id = 0, Icona = "home.png", Titolo="Home", TargetType=typeof(Login) },
                new RootPageMenuItem() { Id = 1, Icona = "prenotazione.png", Titolo="Prenota", TargetType=typeof(SelezionaTitolo) },
                new RootPageMenuItem() { Id = 2, Icona = "storico_prenotazioni.png", Titolo="Storico Prenotazioni", TargetType=typeof(StoricoPrenotazioni) },
                new RootPageMenuItem() { Id = 3, Icona = "pagamento_verbali.png", Titolo="Pagamento accertamenti", TargetType=typeof(CompilazionePagamentoVerbale) },
                new RootPageMenuItem() { Id = 4, Icona = "password_menu.png", Titolo="Recupera password", TargetType=typeof(ResetPassword) },
                new RootPageMenuItem() { Id = 5, Icona = "clock_white.gif", Titolo=configurazione.intestazioneOrari },
                new RootPageMenuItem() { Id = 6, Icona = "percorsi.png", Titolo=configurazione.intestazionePercorsiOrari },
                new RootPageMenuItem() { Id = 7, Icona = "avvisi.png", Titolo=configurazione.intestazioneAvvisi },
                new RootPageMenuItem() { Id = 8, Icona = "user_white.png", Titolo=configurazione.intestazioneDipendenti },
                new RootPageMenuItem() { Id = 9, Icona = "exit.png", Titolo="Esci" }
            });
        }


        /// <summary>
        /// Pagina di Master
        /// </summary>
        public static RootPageMasterViewModel _RootPageMasterViewModelGlobal = null;
        public static RootPageMasterViewModel RootPageMasterViewModelGlobal
        {
            get
            {
                // The first read builds a default with the hamburger icon and the title Menù.
                // Later reads return that same object until the setter replaces it. Assigning null
                // makes the next read build a fresh default.
                if (_RootPageMasterViewModelGlobal == null)
                {
                    _RootPageMasterViewModelGlobal = new RootPageMasterViewModel()
                    {
                        Icon = "hamburger.png",
                        Title = "Menù"
                    };
                }
                return _RootPageMasterViewModelGlobal;
            }
            set
            {
                _RootPageMasterViewModelGlobal = value;
            }
        }


        /// <summary>
        /// Invocazione pagina di pagamento verbali
        /// </summary>
        public static ViewModels.MyPagamentoVerbaleViewModel _MyPagamentoVerbaleViewModelGlobal = null;
        public static ViewModels.MyPagamentoVerbaleViewModel MyPagamentoVerbaleViewModelGlobal
        {
            get
            {
                if (_MyPagamentoVerbaleViewModelGlobal == null)
                {
                    // Built with a null constructor argument on first read. Setting the property
                    // to null causes a new instance on the next read.
                    _MyPagamentoVerbaleViewModelGlobal = new ViewModels.MyPagamentoVerbaleViewModel(null);
                }
                return _MyPagamentoVerbaleViewModelGlobal;
            }
            set
            {
                _MyPagamentoVerbaleViewModelGlobal = value;
            }

        }
    }
}
