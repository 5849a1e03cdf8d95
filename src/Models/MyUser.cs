/*
 * Holds the user's account data with change notification on every field, so bound views follow
 * each edit. CopyFrom and Init write through the setters, so each copy notifies too.
 */
namespace PriroRel.Models
{
    /// <summary>
    /// Utente che prenota
    /// </summary>
    public class MyUser : BaseModel
    {
        int _Id;
        public int Id { get { return _Id; } set { _Id = value; OnPropertyChanged("Id"); } }

        string _Nome;
        public string Nome { get { return _Nome; } set { _Nome = value; OnPropertyChanged("Nome"); } }

        string _Cognome;
        public string Cognome { get { return _Cognome; } set { _Cognome = value; OnPropertyChanged("Cognome"); } }

        string _Email;
        public string Email { get { return _Email; } set { _Email = value; OnPropertyChanged("Email"); } }

        string _Cell;
        public string Cell { get { return _Cell; } set { _Cell = value; OnPropertyChanged("Cell"); } }

        string _Pwd;
        public string Pwd { get { return _Pwd; } set { _Pwd = value; OnPropertyChanged("Pwd"); } }

        bool _ConsentiInfo;
        public bool ConsentiInfo { get { return _ConsentiInfo; } set { _ConsentiInfo = value; OnPropertyChanged("ConsentiInfo"); } }

        /// <summary>
        /// Riporta l'utente allo stato non loggato, con i campi vuoti
        /// </summary>
        public void Init()
        {
            // Copying from a fresh instance, rather than replacing the object, keeps the same
            // instance that bindings and callers hold. It resets Id to 0, the strings to null and
            // ConsentiInfo to false.
            var vuoto = new MyUser();
            CopyFrom(ref vuoto);
        }

        /// <summary>
        /// Each setter raises PropertyChanged even when the value is unchanged, so every copy sends
        /// seven notifications.
        /// </summary>
        public void CopyFrom(ref MyUser utente)
        {
            Id = utente.Id;
            Nome = utente.Nome;
            Cognome = utente.Cognome;
            Email = utente.Email;
            Cell = utente.Cell;
            Pwd = utente.Pwd;
            ConsentiInfo = utente.ConsentiInfo;
        }
    }
}
