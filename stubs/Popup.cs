// Stand-in for Rg.Plugins.Popup, which NuGet does not serve here: a popup page is a ContentPage kept
// on a stack that the host shows on top of the current page and closes with Back.
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Pages;

    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public List<PopupPage> PopupStack { get; } = new List<PopupPage>();

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            PopupStack.Add(page);
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (PopupStack.Count > 0)
                PopupStack.RemoveAt(PopupStack.Count - 1);
            return Task.CompletedTask;
        }
    }
}
