/*
 * Shows the time left before a booking expires. AvviaCountDown computes it at once and then every
 * second through Device.StartTimer. Each tick converts the current time with
 * ScadenzaPrenotazioneConverter and sets IsVisible when the text reads "Prenotazione scaduta".
 */
using System;
using System.Globalization;
using PriroRel.Converter;
using Xamarin.Forms;

namespace PriroRel.ViewModels
{
    /// <summary>
    /// Tempo che resta alla scadenza della prenotazione, aggiornato ogni secondo
    /// </summary>
    public class CountDownScadenzaViewModel : ViewModelBase
    {
        /// <summary>
        /// Counts starts and stops. A timer keeps running only while the number it captured is
        /// still the latest, so StoppaCountDown or a new start ends older timers at their next
        /// tick.
        /// </summary>
        int avvii;

        string _FormatCountDownScadenza;
        public string FormatCountDownScadenza
        {
            get { return _FormatCountDownScadenza; }
            set { _FormatCountDownScadenza = value; OnPropertyChanged("FormatCountDownScadenza"); }
        }

        bool _IsVisible;
        /// <summary>
        /// Vero quando la prenotazione è scaduta
        /// </summary>
        public bool IsVisible
        {
            get { return _IsVisible; }
            set { _IsVisible = value; OnPropertyChanged("IsVisible"); }
        }

        public void AvviaCountDown()
        {
            int avvio = ++avvii;
            Aggiorna();
            // Aggiorna always returns true, so the timer ends only when avvio is out of date, and
            // && skips the update in that case.
            Device.StartTimer(TimeSpan.FromSeconds(1), () => avvio == avvii && Aggiorna());
        }

        public void StoppaCountDown()
        {
            avvii++;
        }

        bool Aggiorna()
        {
            FormatCountDownScadenza = (string)ScadenzaPrenotazioneConverter.Instance.Convert(DateTime.Now, typeof(string), null, CultureInfo.CurrentCulture);
            IsVisible = FormatCountDownScadenza == "Prenotazione scaduta";
            return true;
        }
    }
}
