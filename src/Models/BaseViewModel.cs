using PriroRel.ViewModels;

namespace PriroRel.Models
{
    /// <summary>
    /// View model di una pagina con titolo e icona
    /// </summary>
    public class BaseViewModel : ViewModelBase
    {
        string _Title;
        public string Title
        {
            get { return _Title; }
            set { _Title = value; OnPropertyChanged("Title"); }
        }

        string _Icon;
        public string Icon
        {
            get { return _Icon; }
            set { _Icon = value; OnPropertyChanged("Icon"); }
        }
    }
}
