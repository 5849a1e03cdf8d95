/*
 * Drives a registration page: it binds one user view model, checks the form locally, then awaits
 * the view model's registration call. A positive returned Id triggers Init on the user object, a
 * success alert and a switch of the root detail page to Login. The click handler is attached on
 * each appearance and detached on each disappearance, so handlers never stack. A failure whose
 * message contains "Duplicate entry" gets a dedicated already-registered alert, and any other
 * failure shows its raw message.
 */
using System;
using PriroRel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PriroRel.Models;
using Acr.UserDialogs;
using ZXing;

namespace PriroRel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Registrazione : ContentPage
    {
        /// <summary>
        /// Created once per page with a null argument; the same instance is rebound on every
        /// appearance, so values typed into the form stay in it across navigation.
        /// </summary>
        MyUserViewModel ViewModel = new MyUserViewModel(null);
        public Registrazione()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.BindingContext = ViewModel;
            // Paired with the removal in OnDisappearing; subscribing on every appearance without
            // that removal would run the handler several times per click.
            btnRegistrati.Clicked += OnRegistratiClicked;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            btnRegistrati.Clicked -= OnRegistratiClicked;
        }

        async void OnRegistratiClicked(object sender, EventArgs e)
        {
            try
            {
                // Returning here skips the loading dialog, but the finally block still resets
                // IsBusy.
                if (ControlloValiditaForm() == false)
                    return;

                // The using block disposes the loading dialog on normal exit and on exception, so
                // it is gone before the catch shows an alert.
                using (UserDialogs.Instance.Loading("Ti sto registrando...", null, null, true))
                {
                    this.IsBusy = true;
                    // The user object is read before the await, and the returned Id is written to
                    // that object.
                    ViewModel.MyPrenotato.Id = await ViewModel.Registrazione();
                    // An Id of zero or less leaves the page as it is, with no message.
                    if (ViewModel.MyPrenotato.Id > 0)
                    {
                        ViewModel.MyPrenotato.Init();
                        await DisplayAlert("INFO", "Registrazione effettuata con successo. A breve riceverà una email all'indirizzo inserito per completare la procedura di registrazione.", "OK");
                        App.root.Detail = new NavigationPage(new Login());
                    }
                }
            }
            catch (Exception err)
            {
                
                // The decision is made on message text, so any exception whose message contains
                // this substring gets the already-registered alert.
                if (err.Message.Contains("Duplicate entry"))
                {
                    await DisplayAlert("Attenzione!", "L'utente risulta essere già registrato. Se non ricordi la password effattua il recupera password.", "OK");
                    return;
                }
                await DisplayAlert("Attenzione!", err.Message, "OK");
                return;
            }
            finally { this.IsBusy = false; }
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure shows a toast and returns false. For
        /// example, "abc12345" against "abc1234" fails the match check, so the length check is
        /// never reached.
        /// </summary>
        public Boolean ControlloValiditaForm()
        {
            // Controllo campi vuoti
            if (string.IsNullOrWhiteSpace(ViewModel.MyPrenotato.Cognome) ||
                string.IsNullOrWhiteSpace(ViewModel.MyPrenotato.Nome) ||
                string.IsNullOrWhiteSpace(ViewModel.MyPrenotato.Email) ||
                string.IsNullOrWhiteSpace(ViewModel.MyPrenotato.Pwd) ||
                string.IsNullOrWhiteSpace(entryRipetiPsw.Text) ||
                string.IsNullOrWhiteSpace(ViewModel.MyPrenotato.Cell))
            {
                UserDialogs.Instance.Toast(new ToastConfig("I campi sono obbligatori."));
                entryCognome.PlaceholderColor = Xamarin.Forms.Color.Red;
                entryNome.PlaceholderColor = Xamarin.Forms.Color.Red;    
                entryEmail.PlaceholderColor = Xamarin.Forms.Color.Red;
                entryPsw.PlaceholderColor = Xamarin.Forms.Color.Red;
                entryRipetiPsw.PlaceholderColor = Xamarin.Forms.Color.Red;
                entryCellulare.PlaceholderColor = Xamarin.Forms.Color.Red;
                return false;
            }
            // Controllo validità email
            if (emailValidator.IsValid == false)
            {
                UserDialogs.Instance.Toast(new ToastConfig("Campo email non valido."));
                return false;
            }

            // Controllo che le passw coincidano
            if (string.Compare(ViewModel.MyPrenotato.Pwd, entryRipetiPsw.Text) != 0)
            {
                UserDialogs.Instance.Toast(new ToastConfig("Le password non coincidono."));
                entryPsw.PlaceholderColor = Xamarin.Forms.Color.Red;
                entryRipetiPsw.PlaceholderColor = Xamarin.Forms.Color.Red;
                return false;
            }

            // Controllo almeno 8 caratteri password
            if (ViewModel.MyPrenotato.Pwd.Length < 8)
            {
                UserDialogs.Instance.Toast(new ToastConfig("La password deve essere lunga almeno otto caratteri."));
                entryPsw.PlaceholderColor = Xamarin.Forms.Color.Red;
                entryRipetiPsw.PlaceholderColor = Xamarin.Forms.Color.Red;
                return false;
            }

            return true;
        }
    }
}
