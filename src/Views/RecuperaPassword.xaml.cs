/*
 * Handles a password-reset request. When the page appears it binds a user view model and hooks the
 * button. A click validates the email field, sends the view model's forgot-password request behind
 * a loading dialog, shows any error as an alert, and then returns to the navigation root.
 */
using System;
using Acr.UserDialogs;
using PriroRel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroRel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPassword : ContentPage
    {
        /// <summary>
        /// Created once per page with a null argument, and reused as the binding context each time
        /// the page appears.
        /// </summary>
        MyUserViewModel ViewModel = new MyUserViewModel(null);
        public ResetPassword()
        {
            InitializeComponent();
        }

        #region "Eventi"

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.BindingContext = ViewModel;
            // Unsubscribing in OnDisappearing keeps the handler from being attached twice when the
            // page reappears.
            btnResetPassword.Clicked += OnResetPasswordClicked;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            btnResetPassword.Clicked -= OnResetPasswordClicked;

        }

        private async void OnResetPasswordClicked(object sender, EventArgs e)
        {
            try
            {
                if (!ControlloValiditaForm())
                    return;

                using (UserDialogs.Instance.Loading("Invio richiesta in corso...", null, null, true))
                {
                    this.IsBusy = true;
                    await ViewModel.ForgotPassword();
                }
            }
            catch (Exception exc)
            {
                await DisplayAlert("Attenzione!", exc.Message, "OK");
            }
            finally
            {
                this.IsBusy = false;
            }
            // Also runs after an error, because the catch does not rethrow.
            await Navigation.PopToRootAsync();
        }

        #endregion

        #region "Metodi e funzioni"

        public bool ControlloValiditaForm()
        {
            if (string.IsNullOrWhiteSpace(entryEmailUtente.Text))
            {
                UserDialogs.Instance.Toast(new ToastConfig("Campo obbligatorio."));
                entryEmailUtente.PlaceholderColor = Color.Red;
                return false;
            }

            // Checked only when the field is not blank, so an empty field gets the required-field
            // toast instead.
            if (!emailValidator.IsValid)
            {
                UserDialogs.Instance.Toast(new ToastConfig("Email non valida."));
                return false;
            }

            return true;
        }

        #endregion
    }
}
