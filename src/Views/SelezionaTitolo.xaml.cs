/*
 * Loads the list of travel titles from `Servizi` and shows them, along with an optional info
 * banner from `VG.configurazione`. When a title is tapped, it fills the shared
 * `VG.datiPrenotazione` booking data. Titles flagged "A" then go to the `DatiAbbonamento` page;
 * any other title is stored first through the service and then opens `Pagamento`.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

using PriroRel.Converter;
using PriroRel.Models;
using Xamarin.Essentials;
using System.Web;

using System.Net.Http;




namespace PriroRel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelezionaTitolo : ContentPage
    {

        
        public SelezionaTitolo()
        {
            InitializeComponent();
            // `Inizializza` is async void and is not awaited, so the constructor returns before
            // the titles arrive.
            Inizializza();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private async void Inizializza()
        {
            Title = " Seleziona titolo di viaggio";
            // The banner shows only when the text is non-null and not just whitespace.
            if (( VG.configurazione.testoInfoSelezionaTitolo!=null ) && (VG.configurazione.testoInfoSelezionaTitolo.Trim().Length > 0))
            {
                stackMessaggioInfo.IsVisible = true;
                testoMessaggioInfo.Text = VG.configurazione.testoInfoSelezionaTitolo;
            }

            Servizi oServizi = new Servizi();

            try
            {
                // The loading dialog is disposed when this block ends, whether `GetTitoli` returns
                // or throws.
                using (var dialog = UserDialogs.Instance.Loading("Recupero info in corso..."))
                {
                    var listaTitoli = await oServizi.GetTitoli();
                    // A null result leaves the list's previous `ItemsSource` unchanged.
                    if(listaTitoli != null)
                    {
                        listaTitoliDiViaggio.ItemsSource = listaTitoli;
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("ERRORE", ex.Message, "OK");
            }
            finally
            {
                oServizi.Dispose();
            }

        }

        public async void TitoloSelezionato(object sender, EventArgs e)
        {
            var listaTitoli = (ListView)sender;
            var tdv = (MyTitolo)listaTitoli.SelectedItem;
            // Clearing the selection lets the same row be tapped again; the null check below also
            // covers a call with nothing selected.
            listaTitoli.SelectedItem = null;

            if (tdv != null)
            {
                VG.titoloPrenotato = tdv;
                // The shared `prenotato` and the chosen title are copied into the booking data
                // before the device and build details are added.
                VG.datiPrenotazione.Prenotato.CopyFrom(ref VG.prenotato);
                VG.datiPrenotazione.Titolo.CopyFrom(ref VG.titoloPrenotato);


                VG.datiPrenotazione.Device = Device.RuntimePlatform;
                VG.datiPrenotazione.Versione = AppInfo.BuildString + "-" + AppInfo.VersionString;

                // Clears subscription fields so values from an earlier selection are not carried
                // over.
                VG.datiPrenotazione.ResetDatiAbbonamento();

                if (tdv.FlgTitolo == "A")
                {
                    string tipoValidita = tdv.FlgInteraRete;
                    // Only "S" or "1", in any case, is accepted. Otherwise the booking data stays
                    // filled but the page does not change.
                    if ((tipoValidita == null) || ((tipoValidita.ToUpper() != "S") && (tipoValidita.ToUpper() != "1")))
                    {
                        UserDialogs.Instance.Toast("Tipo validità dell'abbonamento non riconosciuto.");
                        return;
                    }
                    await Navigation.PushAsync(new DatiAbbonamento() { Title = tdv.Descrizione });
                }
                else
                {
                    Servizi oServizi = new Servizi();
                    try
                    {
                        // `Pagamento` opens only if storing the booking succeeds; an exception
                        // skips navigation and shows an alert.
                        using (var dialog = UserDialogs.Instance.Loading("Sto memorizzando la prenotazione..."))
                        {
                            await oServizi.MemorizzaDatiPrenotazione(); // Memorizzo solo se non è un abbonamento
                            await Navigation.PushAsync(new Pagamento());
                        }
                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert("ERRORE", ex.Message, "OK");
                    }
                    finally
                    {
                        oServizi.Dispose();
                    }
                }

            }
        }

    }
}
