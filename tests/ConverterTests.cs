/*
 * These unit tests call the value converters and the email check directly, without a Sessione,
 * using the invariant culture.
 */
using System.Globalization;
using PriroRel.Converter;
using PriroRel.Models;
using Xunit;

namespace PriroRel.Tests
{
    public class ConverterTests
    {
        /// <summary>
        /// Every converter gets string as the target type and a null parameter.
        /// </summary>
        static object Converti(Xamarin.Forms.IValueConverter c, object v) => c.Convert(v, typeof(string), null, CultureInfo.InvariantCulture);

        [Fact]
        public void TimeSpanToString_MostraIGiorniDaVentiquattroOreInSu()
        {
            Assert.Equal("23h 59m", Converti(TimeSpanToStringConverter.Instance, new TimeSpan(23, 59, 0)));
            // From 24 hours upward a day count with g is prefixed and the hours keep two digits,
            // so exactly one day reads 1g 00h 00m.
            Assert.Equal("1g 00h 00m", Converti(TimeSpanToStringConverter.Instance, TimeSpan.FromHours(24)));
            Assert.Equal("1g 02h 05m", Converti(TimeSpanToStringConverter.Instance, new TimeSpan(1, 2, 5, 0)));
        }

        [Fact]
        public void ScadenzaPrenotazione_NonValidaScadutaOTempoResiduo()
        {
            var oggi = new DateTime(2026, 3, 10, 12, 0, 0);
            // The converter reads the validity window from the static VG.datiPrenotazione and
            // takes the current moment as its value. The expected strings put the end at
            // DataFineVal plus the time of day of OraArrivo. From 10 March 12:00 that end is 11
            // March 12:00, so one day is left, and half an hour later 23h 30m is left. A day
            // before DataInizioVal is not yet valid, and one second past the end is expired.
            VG.datiPrenotazione = new MyDatiPrenotazione { DataInizioVal = oggi.Date, DataFineVal = oggi.Date.AddDays(1), OraArrivo = oggi.Date.AddHours(12) };
            Assert.Equal("Prenotazione non ancora valida", Converti(ScadenzaPrenotazioneConverter.Instance, oggi.AddDays(-1)));
            Assert.Equal("1g 00h 00m", Converti(ScadenzaPrenotazioneConverter.Instance, oggi));
            Assert.Equal("23h 30m", Converti(ScadenzaPrenotazioneConverter.Instance, oggi.AddMinutes(30)));
            Assert.Equal("Prenotazione scaduta", Converti(ScadenzaPrenotazioneConverter.Instance, oggi.AddDays(1).AddSeconds(1)));
        }

        [Fact]
        public void StringEmptyOrNullToBool_EInverseBool()
        {
            // Only null and the empty string give false; a single space counts as text.
            Assert.Equal(false, Converti(StringEmptyOrNullToBoolConverter.Instance, null));
            Assert.Equal(false, Converti(StringEmptyOrNullToBoolConverter.Instance, ""));
            Assert.Equal(true, Converti(StringEmptyOrNullToBoolConverter.Instance, " "));
            Assert.Equal(false, Converti(InverseBoolConverter.Instance, true));
            Assert.Equal(true, InverseBoolConverter.Instance.ConvertBack(false, typeof(bool), null, CultureInfo.InvariantCulture));
        }

        [Theory]
        [InlineData("mario@example.com", true)]
        [InlineData("mario.rossi@posta.example.it", true)]
        [InlineData("mario@example", false)]
        [InlineData("mario example.com", false)]
        [InlineData("mario@@example.com", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void ValidaIndirizzoEmail(string indirizzo, bool valido)
        {
            Assert.Equal(valido, Utility.ValidaIndirizzoEmail(indirizzo));
        }
    }
}
