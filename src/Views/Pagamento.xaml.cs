/*
 * Shows a payment web page and then opens the booking print page. The current booking is
 * serialized to JSON and passed in the page URL's query string. When the web view finishes loading
 * a URL containing "PagamentoOK", the booking details are reloaded from the service, and the print
 * page is opened with the paid flag read from them. The navigation events turn the shared busy
 * indicator on and off.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PriroRel.Models;
using PriroRel.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Net;
using Acr.UserDialogs;



namespace PriroRel.Views
{
    public partial class Pagamento : ContentPage
    {
        /// <summary>
        /// Created in InizializzaPagina and bound as BindingContext, so its IsBusy drives the
        /// page's busy indicator.
        /// </summary>
        ViewModelBase ViewModel;

        public Pagamento()
        {
            InitializeComponent();
            InizializzaPagina();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        //FUNZIONE CHE GESTISCE LA VISUALIZZAZIONE DELLA PAGINA
        public async void InizializzaPagina()
        {
            try
            {
                Title = " Pagamento";
                BindingContext = ViewModel = new ViewModelBase();
                ViewModel.IsBusy = true;
                //params => DatiPrenotazione          => Obbligatorio (Inviare tutti i parametri della classe prenotazione), 
                
                string objPrenotazione = WebUtility.UrlEncode(JsonConvert.SerializeObject(VG.datiPrenotazione));
                // The JSON is URL-encoded so that characters such as & or = inside booking values
                // do not split the query string.
                string urlF = VG.configurazione.urlPaginaPagamentoBiglietti + "?DatiPrenotazione=" + objPrenotazione ;

                    webView.Source = urlF;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Attenzione!", ex.Message, "OK");
            }
        }

        public  void WebOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // On iOS the busy flag is not raised when navigation starts, but it is still cleared
            // when navigation ends.
            if (Device.RuntimePlatform.ToLower() != "ios")
            {
                ViewModel.IsBusy = true;
            }

        }

        public async void WebOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
            ViewModel.IsBusy = false;
            //Funzione chiamata al termine del caricamento della webpage per controllare se il caricamento corrisponda ad un pagamento OK/KO
            if (e.Url.Contains("PagamentoOK"))
            {
                // The web view stays hidden while the payment check runs, and it is shown again
                // below for every URL.
                webView.IsVisible = false;
                bool prenotazioneOK = await CheckStatoPrenotazionePagata();
                StampaTitolo(prenotazioneOK);
            }
            webView.IsVisible = true;

        }


        public async Task<bool> CheckStatoPrenotazionePagata()
        {
            bool bPrenotazionePagata = false;
            Servizi oServizi = new Servizi();
            try
            {
            
                // The loading dialog is shown for the service call and closed when the using block
                // ends.
                using (UserDialogs.Instance.Loading("Sto controllando lo stato del pagamento..."))
                {

                    //Aggiorno i dati della prenotazione con quelli presi alla pagina intermedia pagamento
                    VG.datiPrenotazione = await oServizi.ritornaDettagliPrenotazione();

                    //Se risulta pagato
                    bPrenotazionePagata = VG.datiPrenotazione.FlgPagata;


                }
            }
            catch (Exception ex)
            {
                // On any error the method returns false, so the print page opens as unpaid.
                await DisplayAlert("ERRORE", ex.Message, "OK");
            }
            finally
            {
                // Runs whether or not the service call threw.
                oServizi.Dispose();
                
            }

            return bPrenotazionePagata;
        }

        public void StampaTitolo(bool prenotazionePagata)
        {
            StampaPrenotazione stampaPrenotazione = new StampaPrenotazione(true, prenotazionePagata);

            Navigation.PushAsync(stampaPrenotazione);
            // PushAsync is not awaited, so this removes whichever entry is second from the top of
            // the navigation stack when this line runs.
            Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count -2]);


        }
    }
}
