/*
 * Converts a bool to its negation in both directions, so ConvertBack undoes Convert. A null or
 * non-bool value throws on the cast. Instance shares one converter.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriroRel.Converter
{
    /// <summary>
    /// Classe di conversione da Bool al suo contrario
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public static InverseBoolConverter Instance = new InverseBoolConverter();
    }
}
