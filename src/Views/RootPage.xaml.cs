/*
 * Acts as the app's main shell: a master-detail page whose menu selections decide what fills the
 * detail area. The constructor queues the configuration load on the main thread and shows a Login
 * page as the detail. Menu taps are handled by title: "esci" asks to exit, titles matching
 * configured headings open the matching configured URL in the browser, and any other item becomes
 * a new detail page. The configuration and the menu items are shared state held in the static VG.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PriroRel.Views;
using System.Net.Http;
using PriroRel.Models;
using Acr.UserDialogs;
using Plugin.Connectivity;
using PriroRel.Interfaces;
using Xamarin.Essentials;

namespace PriroRel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootPage : MasterDetailPage
    {
        public RootPage()
        {
            InitializeComponent();
            // LoadConfigurazione only queues its work and returns at once, so the Login detail
            // below is set before the configuration has finished loading.
            LoadConfigurazione();
            Detail = new NavigationPage(new Login());
            MasterPage.ListView.ItemSelected += ListView_ItemSelected;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private void LoadConfigurazione()
        {            
            Servizi oServizi = new Servizi();
            // Running on the main thread lets the loading dialog and the alert touch the UI, and
            // the finally disposes Servizi whether loading succeeded or threw.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    using (UserDialogs.Instance.Loading("Sto caricando la configurazione...", null, null, true))
                    {
                        await oServizi.GetConfigurazione();

                        // The not-logged-in menu items are assigned only after GetConfigurazione
                        // completes, while the loading dialog is still shown.
                        VG.RootPageMasterViewModelGlobal.MenuItems = VG.GetMenuItemsNoLoggato();
                    }
                }
                catch (Exception e)
                {
                    // The alert is awaited before the platform close service is called, so the
                    // user sees the error message first.
                    await DisplayAlert("Impossibile continuare!", e.Message, "OK");
                    DependencyService.Get<ICloseApp>().ChiudiApp();
                }
                finally
                {
                    oServizi.Dispose();
                }
            });
        }       

        private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var item = e.SelectedItem as RootPageMenuItem;
                if (item == null)
                    return;

                // Clearing the selection lets the same item fire again on its next tap; the
                // resulting null selection returns at the check above.
                MasterPage.ListView.SelectedItem = null;

                //*******************************************************************
                //Open Browser
                //*******************************************************************

                if (item.Titolo.ToLower() == "esci")
                {
                    ChiudiApp();
                }
                else
                if (item.Titolo.ToLower() == VG.configurazione.intestazioneOrari.ToLower())
                {
                    try
                    {
                        // Titles are compared case-insensitively with headings from
                        // VG.configurazione, and the first match wins; a browser failure is
                        // swallowed, so Detail stays unchanged.
                        await Browser.OpenAsync(VG.configurazione.urlOrari, BrowserLaunchMode.SystemPreferred);
                    }
                    catch(Exception)
                    {

                    }
                }
                else
                if (item.Titolo.ToLower() == VG.configurazione.intestazionePercorsiOrari.ToLower())
                {
                    try
                    {
                        await Browser.OpenAsync(VG.configurazione.urlPercorsiOrari, BrowserLaunchMode.SystemPreferred);
                    }
                    catch(Exception)
                    {

                    }
                }
                else
                if (item.Titolo.ToLower() == VG.configurazione.intestazioneAvvisi.ToLower())
                {
                    try
                    {
                        await Browser.OpenAsync(VG.configurazione.urlAvvisi, BrowserLaunchMode.SystemPreferred);
                    }
                    catch(Exception)
                    {

                    }
                }
                else
                if (item.Titolo.ToLower() == VG.configurazione.intestazioneDipendenti.ToLower())
                {
                    try
                    {
                        await Browser.OpenAsync(VG.configurazione.urlDipendenti, BrowserLaunchMode.SystemPreferred);
                    }
                    catch(Exception)
                    {

                    }
                }
                else
                {
                    // Any other item builds its page by reflection from TargetType, which needs a
                    // parameterless constructor and a Page type; if either is missing, the outer
                    // catch shows the generic error.
                    Page Corrente = (Page)Activator.CreateInstance(item.TargetType);
                    Corrente.Title = item.Titolo;
                    Detail = new NavigationPage(Corrente);
                }

                // On UWP desktop the menu stays open after a selection; on other platforms it is
                // closed so the new detail is visible.
                if ((Device.Idiom == TargetIdiom.Desktop) && (Device.RuntimePlatform.ToLower() == "uwp"))
                {
                    IsPresented = true;
                }
                else
                {
                    IsPresented = false;
                }
            }
            catch
            {
                await DisplayAlert("ERRORE", "Errore imprevisto!!", "OK");
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // When only the root page is left on the detail stack, back asks to exit; otherwise it
            // pops one page. Returning true always suppresses the default back handling.
            if (Detail.Navigation.NavigationStack.Count == 1)
            {
                ChiudiApp();
            }
            else
            {
                Detail.Navigation.PopAsync();
            }

            return true;
        }

        public async void ChiudiApp()
        {
            // The close service is called only after the user confirms and only if a platform
            // implementation is registered.
            if (await DisplayAlert("Uscita", "Vuoi veramente uscire dall'app?", "Sì", "No"))
            {
                var Reale = DependencyService.Get<ICloseApp>();
                if (Reale != null)
                {
                    Reale.ChiudiApp();
                }
            }
        }
    }
}
