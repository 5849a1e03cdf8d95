using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace PriroRel.Popup
{
    /// <summary>
    /// Finestra informativa sul pagamento degli accertamenti: mostra il testo e si chiude con OK
    /// </summary>
    public class PopupInfoPagamentoVerbali : PopupPage
    {
        public PopupInfoPagamentoVerbali(string testo)
        {
            var chiudi = new Button { Text = "OK" };
            chiudi.Clicked += async (sender, e) => await PopupNavigation.Instance.PopAsync();
            Content = new StackLayout
            {
                Padding = 20,
                Children = { new Label { Text = testo }, chiudi }
            };
        }
    }
}
