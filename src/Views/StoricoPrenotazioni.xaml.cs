/*
 * Loads the reservation history from Servizi behind a loading dialog, shows it in the list, and
 * runs a 100 ms timer that flags each reservation whose deadline has passed. The timer stops while
 * the page is hidden and restarts when it reappears, but only once a list has been loaded. Tapping
 * an entry stores it in VG.datiPrenotazione and opens StampaPrenotazione.
 */
using System;
using System.Collections.Generic;
using PriroRel.Models;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroRel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoricoPrenotazioni : ContentPage
    {
        bool StopTimer;
        List<MyDatiPrenotazione> olistaPrenotazioni;
        public StoricoPrenotazioni()
        {
            InitializeComponent();
            Inizializza();
           
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // StopTimer starts false, so the first appearance relies on the timer started in
            // Inizializza; a second timer starts only after the page has been left.
            if (StopTimer && olistaPrenotazioni != null)
                Device.StartTimer(TimeSpan.FromMilliseconds(100), OnTimerTick);
            StopTimer = false;
            
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            StopTimer = true;
        }

        private bool OnTimerTick()
        {
            foreach(MyDatiPrenotazione oDati in olistaPrenotazioni)
            {
                // The deadline is DataFineVal plus the time of day of OraArrivo; for example, a
                // DataFineVal at midnight with an OraArrivo of 14:30 expires at 14:30 that day.
                DateTime dataFine = oDati.DataFineVal.AddSeconds(oDati.OraArrivo.TimeOfDay.TotalSeconds);
                if(DateTime.Now > dataFine)
                {
                    // Scaduta is only ever set to true here and is never cleared.
                    oDati.Scaduta = true;                    
                }
            }         

            // Returning false ends the recurring Device timer. OnDisappearing sets StopTimer, so
            // ticks stop once the page is left; OnAppearing starts them again on return.
            return !StopTimer;
        }

        private async void Inizializza()
        {
            this.Title = " Storico prenotazioni";
            Servizi oServizi = new Servizi();
            try
            {
              
                    using (var dialog = UserDialogs.Instance.Loading("Sto recuperando le info...", null, null, true, null))
                    {
                        olistaPrenotazioni= await oServizi.GetStoricoPrenotazioni();
                        if(olistaPrenotazioni != null)
                        {
                            listaStoricoPrenotazioni.ItemsSource = olistaPrenotazioni;
                            Device.StartTimer(TimeSpan.FromMilliseconds(100), OnTimerTick);
                            
                        }
                    }
                
            }
            catch (Exception ex)
            {
                // On failure the alert shows the exception message, then the page closes itself.
                await DisplayAlert("ATTENZIONE", ex.Message, "OK");
                await Navigation.PopAsync();
            }
            finally
            {
                oServizi.Dispose();
            }
        }

        public void PrenotazioneSelezionata(object sender, EventArgs e)
        {
            var lst = (ListView)sender;
            if(lst.SelectedItem != null)
            {
                VG.datiPrenotazione = (MyDatiPrenotazione)lst.SelectedItem;
                Navigation.PushAsync(new StampaPrenotazione(false,true));
            }                
            
            // Clearing the selection lets the same entry be tapped again; the handler it
            // re-triggers sees null and does nothing.
            lst.SelectedItem = null;
        }
    }
}
