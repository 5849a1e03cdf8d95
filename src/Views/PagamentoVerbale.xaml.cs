/*
 * Loads a payment web page for the shared verbale view model and reacts to its navigation. The
 * constructor binds the page and builds the URL from the model's data as JSON; the navigation
 * handlers toggle the busy flag. When a loaded URL contains "PagamentoOK", the page confirms,
 * calls Init on the shared model, opens Login and clears every earlier page.
 */
using System;
using PriroRel.Models;
using PriroRel.ViewModels;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroRel.Views
{

    public partial class PagamentoVerbale : ContentPage
    {
        MyPagamentoVerbaleViewModel ViewModel;

        public PagamentoVerbale()
        {
            InitializeComponent();
            BindingContext = ViewModel = VG.MyPagamentoVerbaleViewModelGlobal;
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
        public async void InizializzaPagina()
        {
            try
            {
                Title = " Pagamento";
                ViewModel.IsBusy = true;
                // The JSON is URL-encoded so characters such as quotes, braces or ampersands do
                // not break the query string.
                string datiVerbale = System.Net.WebUtility.UrlEncode(JsonConvert.SerializeObject(ViewModel.MyDatiVerbale));
                string url = VG.configurazione.urlPaginaPagamentoVerbali + "?DatiVerbale=" + datiVerbale;
                webView.Source = url;
            }
            catch (Exception ex)
            {
               await DisplayAlert("Attenzione!", ex.Message, "OK");
            }
        }
        public void WebOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // On iOS the busy flag is not raised when a navigation starts.
            if (Device.RuntimePlatform.ToLower() != "ios")
            {
                ViewModel.IsBusy = true;
            }
        }
        public async void WebOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
            ViewModel.IsBusy = false;
            if (e.Url.Contains("PagamentoOK"))
            {
                webView.IsVisible = false;
                await DisplayAlert("INFO", "Pagamento avvenuto con successo", "OK");
                VG.MyPagamentoVerbaleViewModelGlobal.Init();
                
                await Navigation.PushAsync(new Login());
                // With the stack [Home, PagamentoVerbale, Login] the count is 3, so two removals
                // at index 0 leave only Login.
                var numeroPagine = Navigation.NavigationStack.Count;
                for (int i = 0; i < numeroPagine - 1; i++)
                {
                    Navigation.RemovePage(Navigation.NavigationStack[0]);
                }
            }
            webView.IsVisible = true;
        }
    }
}
