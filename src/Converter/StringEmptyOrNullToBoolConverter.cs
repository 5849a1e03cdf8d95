/*
 * Turns a bound string into a bool for Xamarin.Forms bindings: true when it holds any characters,
 * false when null or empty; converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriroRel.Converter
{
    /// <summary>
    /// Classe di conversione da Stringa vuota o nulla a Bool
    /// </summary>
    public class StringEmptyOrNullToBoolConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value throws InvalidCastException here, while null passes the cast and
            // gives false.
            string helpText = (string)value;

            // Whitespace-only text such as " " is not empty, so it gives true.
            if (string.IsNullOrEmpty(helpText))
            {
                return false;
            }
            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("StringEmptyOrNullToBoolConverter.ConvertBack");
        }

        public static StringEmptyOrNullToBoolConverter Instance = new StringEmptyOrNullToBoolConverter();


    }
}
