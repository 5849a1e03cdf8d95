// Stand-in for ZXing.Net.Mobile.Forms, which NuGet does not serve here: an Image whose BarcodeValue
// is encoded with ZXing.Net into a matrix that the host prints.
using ZXing;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : Xamarin.Forms.Image
    {
        public BarcodeFormat BarcodeFormat { get; set; }
        public EncodingOptions BarcodeOptions { get; set; } = new EncodingOptions();
        public string BarcodeValue { get; set; }

        public BitMatrix Matrice => new MultiFormatWriter().encode(BarcodeValue, BarcodeFormat, BarcodeOptions.Width, BarcodeOptions.Height, BarcodeOptions.Hints);
    }
}
