using System.ComponentModel;

namespace PriroRel.Models
{
    /// <summary>
    /// Classe base con notifica del cambio di proprietà
    /// </summary>
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
