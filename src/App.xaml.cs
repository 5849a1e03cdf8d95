/*
 * Sets up the Xamarin.Forms application. On construction it fills the static VG holders with new
 * user, title, booking and configuration objects, and builds a RootPage that becomes the main page
 * and stays reachable statically. It also shows a toast whenever the device loses or regains its
 * connection. The start, sleep and resume hooks do nothing.
 */
using UserDialogs = Acr.UserDialogs;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using PriroRel.Models;
using PriroRel.Views;

using PriroRel;

using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;


namespace PriroRel
{
    public partial class App : Application
    {

        /// <summary>
        /// Casts Application.Current to App, so it throws InvalidCastException if the running
        /// application is any other type.
        /// </summary>
        public static App Current
        {
            get
            {
                return (App)Application.Current;
            }
        }
        
        public App() 
        {
            
            InitializeComponent();
            // Each App construction replaces any earlier VG objects with fresh ones.
            VG.prenotato = new MyUser();
            VG.titoloPrenotato = new MyTitolo();
            VG.datiPrenotazione = new MyDatiPrenotazione();
            VG.configurazione = new MyConfigurazione();
            root = new RootPage();
            MainPage = root;
            // Runs on every connectivity change and picks the toast text from args.IsConnected.
            CrossConnectivity.Current.ConnectivityChanged += (sender, args) =>
            {
                if (!args.IsConnected)
                {
                    var config = new UserDialogs.ToastConfig("Errore: connessione disabilitata.");
                    UserDialogs.UserDialogs.Instance.Toast(config);
                }
                else
                {
                    if (args.IsConnected)
                    {
                        var config = new UserDialogs.ToastConfig("Connessione ristabilita.");
                        UserDialogs.UserDialogs.Instance.Toast(config);
                    }
                }
            };
        }

        /// <summary>
        /// Holds the same RootPage as MainPage, so other code can reach it through App.root.
        /// </summary>
        public static RootPage root { get; set; }


        public static int AnimationSpeed = 250;

        protected override void OnStart()
        {
           
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
