/*
 * Shows either a login form or a logged-in panel, depending on the shared VG.prenotato object. The
 * login button checks the fields, then calls Servizi.Login and stores the returned user in
 * VG.prenotato. On success it switches the page state and replaces the root menu items with the
 * logged-in set. Logout resets that same shared object, returns to the navigation root and
 * restores the logged-out menu. The click handler is attached on appearing and detached on
 * disappearing.
 */
using PriroRel.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroRel.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Login : ContentPage
	{
		public Login()
		{
			InitializeComponent();
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ControllaLoginGiaEffettuatoEdImpostaVisualizzazionePagina();
            // Pairing this subscription with the removal in OnDisappearing stops handlers piling
            // up across visits; otherwise one tap would start several logins.
            ButtonLogin.Clicked += PulsanteLoginPremuto;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ButtonLogin.Clicked -= PulsanteLoginPremuto;
        }

        public void ControllaLoginGiaEffettuatoEdImpostaVisualizzazionePagina()
        {
            // The state comes from the shared VG.prenotato rather than from the page, so a user
            // who is already logged in sees the welcome panel when the page reappears.
            if (VG.prenotato.Id > 0)
            {
                ImpostaPaginaInBaseAStato("LoginConSuccesso");
            }
            else
            {
                ImpostaPaginaInBaseAStato("Standard");
            }
        }

        public void PulsanteLoginPremuto(object sender, EventArgs e)
        {
            string errore = ControlloCampi();
            // ControlloCampi returns an empty string when every check passes and a message
            // otherwise.
            if (errore.Length == 0)
            {
                EffettuaLogin();
            }
            else
            {
                DisplayAlert("ERRORE", errore, "OK");
            }
        }

        public async void EffettuaLogin()
        {
            using (var oServizi = new Servizi())
            {
                try
                {
                    using (Acr.UserDialogs.UserDialogs.Instance.Loading("Sto verificando le tue credenziali..."))
                    {
                        // A null result is turned into an exception, so bad credentials and
                        // service failures both reach the catch, which sets the LoginFallito state
                        // and shows the message.
                        VG.prenotato = await oServizi.Login(email.Text.Trim(), password.Text.Trim()) ?? throw new Exception("Email o password non validi.");
                        if (VG.prenotato != null)
                        {
                            this.ImpostaPaginaInBaseAStato("LoginConSuccesso");
                            // The logged-in menu is set only after the page state has changed, and
                            // only when no exception was thrown.
                            VG.RootPageMasterViewModelGlobal.MenuItems = VG.GetMenuItemsLoggato();
                        }
                    }
                }
                catch (Exception eErrore)
                {
                    this.ImpostaPaginaInBaseAStato("LoginFallito");
                    await DisplayAlert("ATTENZIONE", eErrore.Message, "OK");
                }
            }
        }

        public string ControlloCampi()
        {
            string sErrore = "";

            // Whitespace-only input counts as missing; the email is trimmed before the format
            // check, the same value later sent to Login.
            if(string.IsNullOrWhiteSpace(email.Text) || string.IsNullOrWhiteSpace(password.Text))
            {
                sErrore = "Email e password sono campi obbligatori!!";
            }
            else if (!Utility.ValidaIndirizzoEmail(email.Text.Trim()))
            {
                sErrore = "Il campo mail non risulta essere un indirizzo mail valido";
            }

            return sErrore;
        }

        public async void OnPrenotazioneClick(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SelezionaTitolo());
        }

        public async void OnStoricoPrenotazioniClick(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new StoricoPrenotazioni());
        }

        public async void OnPagamentoAccertamentiClick(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new CompilazionePagamentoVerbale());
        }

        public async void EffettuaLogout(object sender, EventArgs e)
        {
            bool bConfermaLogout = await DisplayAlert("LOGOUT", "Sicuro di voler effettuare il logout?", "Sì", "No");
            if (bConfermaLogout)
            {
                // Init resets the shared object in place, and
                // ControllaLoginGiaEffettuatoEdImpostaVisualizzazionePagina reads its Id the next
                // time the page appears.
                VG.prenotato.Init();
                await Navigation.PopToRootAsync();
                ImpostaPaginaInBaseAStato("Standard");
                VG.RootPageMasterViewModelGlobal.MenuItems = VG.GetMenuItemsNoLoggato();
            }
        }

        public void ImpostaPaginaInBaseAStato(string stato)
        {
            // Unrecognised state strings change nothing, and LoginFallito only re-enables the
            // button, leaving grid visibility as it was.
            switch (stato)
            {
                case "Standard":
                    gridLogin.IsVisible = true;
                    ButtonLogin.IsVisible = true;

                    gridLogout.IsVisible = false;
                    break;
                case "LoginConSuccesso":
                    gridLogin.IsVisible = false;
                    ButtonLogin.IsVisible = false;

                    gridLogout.IsVisible = true;
                    labelBenvenutoUtente.Text = VG.prenotato.Nome + " " + VG.prenotato.Cognome;
                    break;
                case "LoginFallito":
                    ButtonLogin.IsEnabled = true;
                    break;
            }
        }
    }
}
