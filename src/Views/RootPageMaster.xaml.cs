/*
 * Shows a menu page bound to a view model obtained from VG, and exposes the page's list view
 * through a public field; the nested view model notifies bindings whenever its menu collection is
 * replaced.
 */
using PriroRel.Models;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroRel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootPageMaster : ContentPage
    {
        public ListView ListView;

        public RootPageMaster()
        {
            InitializeComponent();

            BindingContext = VG.RootPageMasterViewModelGlobal;
            // Assigned after InitializeComponent, because MenuItemsListView is only created when
            // the XAML loads.
            ListView = MenuItemsListView;
        }

        public class RootPageMasterViewModel : BaseViewModel 
        {
            ObservableCollection<RootPageMenuItem> _MenuItems;
            public ObservableCollection<RootPageMenuItem> MenuItems
            {
                get { return _MenuItems; }
                // Only replacing the whole collection raises this notification; item adds and
                // removes are reported by the ObservableCollection itself.
                set { _MenuItems = value; OnPropertyChanged("MenuItems"); }
            }

            public RootPageMasterViewModel()
            {

            }
        }
    }
}
