using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriroRel.Converter
{
    /// <summary>
    /// Classe di conversione da TimeSpan a Stringa
    /// </summary>
    public class TimeSpanToStringConverter : IValueConverter
    {

        /// <summary>
        /// Value must be a boxed TimeSpan; null or another type makes the cast throw.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TimeSpan time = (TimeSpan)value;
            string stringa = "";
            // A day or more gets the day part, since hh wraps at 24: e.g. 1 day 2 h 5 min gives
            // "1g 02h 05m" and exactly 24 hours gives "1g 00h 00m".
            if (time >= TimeSpan.FromHours(24))
            {
                stringa = time.ToString(@"%d")+"g "+ time.ToString(@"hh") + "h " + time.ToString(@"mm") + "m";
            } else { 
                stringa = time.ToString(@"hh") + "h " + time.ToString(@"mm")+"m";
            }

            return stringa;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("TimeSpanToStringConverter.ConvertBack");
        }

        public static TimeSpanToStringConverter Instance = new TimeSpanToStringConverter();


    }
}
