using PriroRel.Models;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriroRel.Converter
{


    /// <summary>
    /// Classe di conversione da data a stringa di scadenza della prenotazione
    /// </summary>
    public class ScadenzaPrenotazioneConverter : IValueConverter
    {

        /// <summary>
        /// Value must be a boxed DateTime and VG.datiPrenotazione must be set, or this throws.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string stringa = "";

            DateTime arrivoAlCapolinea = (DateTime)value;
            // The deadline is the validity end date plus the arrival time of day, e.g. end date 10
            // June with arrival 14:30 gives 10 June 14:30.
            DateTime dataArrivoBus = VG.datiPrenotazione.DataFineVal.AddSeconds(VG.datiPrenotazione.OraArrivo.TimeOfDay.TotalSeconds);

            //controlla se sono ancora in data da prenotazione
            if (VG.datiPrenotazione.DataInizioVal > arrivoAlCapolinea.Date)
            {
                stringa = "Prenotazione non ancora valida";
            }
            else
            {
                //Controlla se il bus è arrivato al capolinea
                if (arrivoAlCapolinea > dataArrivoBus)
                {
                    stringa = "Prenotazione scaduta";
                }
                else
                {
                    var diff = dataArrivoBus - arrivoAlCapolinea;
                    // Same format as TimeSpanToStringConverter: a day or more gets the day part.
                    if (diff >= TimeSpan.FromHours(24))
                    {
                        stringa = diff.ToString(@"%d") + "g " + diff.ToString(@"hh") + "h " + diff.ToString(@"mm") + "m";
                    }
                    else
                    {
                        stringa = diff.ToString(@"hh") + "h " + diff.ToString(@"mm") + "m";
                    }
                }
            }

            return stringa;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("ScadenzaPrenotazioneConverter.ConvertBack");
        }

        public static ScadenzaPrenotazioneConverter Instance = new ScadenzaPrenotazioneConverter();


    }
}
