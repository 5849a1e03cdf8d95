using System.Threading.Tasks;
using PriroRel.Models;

namespace PriroRel.ViewModels
{
    /// <summary>
    /// Registrazione e recupero password di un utente
    /// </summary>
    public class MyUserViewModel : ViewModelBase
    {
        public MyUser MyPrenotato { get; set; }

        public MyUserViewModel(MyUser utente)
        {
            MyPrenotato = utente ?? new MyUser();
        }

        /// <summary>
        /// Registra l'utente e ne restituisce il nuovo Id
        /// </summary>
        public async Task<int> Registrazione()
        {
            using (var oServizi = new Servizi())
            {
                return await oServizi.Registrazione(MyPrenotato);
            }
        }

        public async Task ForgotPassword()
        {
            using (var oServizi = new Servizi())
            {
                await oServizi.RecuperaPassword(MyPrenotato);
            }
        }
    }
}
