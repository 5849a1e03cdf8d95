using PriroRel.Models;

namespace PriroRel.ViewModels
{
    /// <summary>
    /// View model base con lo stato di attesa
    /// </summary>
    public class ViewModelBase : BaseModel
    {
        bool _IsBusy;
        public bool IsBusy
        {
            get { return _IsBusy; }
            set { _IsBusy = value; OnPropertyChanged("IsBusy"); }
        }
    }
}
