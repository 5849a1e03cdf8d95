/*
 * Collects and checks the data needed to pay a fine: the number, the offender's name, the company,
 * and a receipt email typed twice. Clicking the pay button validates the form, asks Servizi
 * whether the fine is already paid, stores the data, and only then opens PagamentoVerbale. The
 * page binds to the shared VG view model instead of making its own. It hooks the pay handler when
 * the page appears and unhooks it when the page disappears.
 */
using System;
using PriroRel.Models;
using PriroRel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace PriroRel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class CompilazionePagamentoVerbale : ContentPage
    {
        /// <summary>
        /// Set only in OnAppearing, and ControlloValiditaForm reads it, so validation relies on the
        /// page having appeared first.
        /// </summary>
        private MyPagamentoVerbaleViewModel ViewModel;

        public CompilazionePagamentoVerbale()
        {
            InitializeComponent();

            ToolbarItem infoPagamento = new ToolbarItem();
            // Android and UWP get the white icon and iOS the black one; any other platform leaves
            // the icon unset.
            switch (Device.RuntimePlatform.ToLower())
            {
                case "android":
                case "uwp":
                    infoPagamento.IconImageSource = "interrogativo_white.png";
                        break;

                case "ios":
                    infoPagamento.IconImageSource = "interrogativo_black.png";
                        break;
            }
            infoPagamento.Order = ToolbarItemOrder.Secondary;
            infoPagamento.Clicked += ItemInfoClicked;

            this.ToolbarItems.Add(infoPagamento);
        }

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// Both the binding and the field point to the global instance, so the fields edit that
			// shared object and not a copy.
			this.BindingContext = ViewModel = VG.MyPagamentoVerbaleViewModelGlobal;

			// Pairing this with the removal in OnDisappearing keeps a single handler attached,
			// even when the page appears again after navigation.
			btnPagaVerbale.Clicked += OnPagaVerbaleClicked;

            // Runs on every appearance, including the return from PagamentoVerbale.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Popup.PopupInfoPagamentoVerbali("L’accertamento può essere pagato massimo entro i  sette giorni successivi la data di emissione."));
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			btnPagaVerbale.Clicked -= OnPagaVerbaleClicked;
		}

		/// <summary>
		/// The steps run in order: validate, check whether already paid, store, then navigate. Any
		/// exception from the service calls ends as an alert.
		/// </summary>
		private async void OnPagaVerbaleClicked(object sender, EventArgs e)
        {
            Servizi oServizi = new Servizi();

            try
            {
                if (!this.ControlloValiditaForm())
                {
                    return;
                }

                using (var dialog = Acr.UserDialogs.UserDialogs.Instance.Loading("Attendere..."))
                {
                    // An already-paid fine stops the flow before anything is stored.
                    if (await oServizi.CheckVerbaleGiaPagato())
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Toast("L'accertamento risulta già pagato.");
                        return;
                    }
                }

                using (var dialog = Acr.UserDialogs.UserDialogs.Instance.Loading("Sto memorizzando i dati..."))
                {
                    await oServizi.MemorizzaDatiVerbale();

                    // Navigation happens only if storing completed without throwing.
                    await Navigation.PushAsync(new PagamentoVerbale());
                }
            }
            catch (Exception ex)
            {
                await this.DisplayAlert("Attenzione!", ex.Message, "OK");
            }
            finally
            {
                this.IsBusy = false;
                // The finally block runs on every exit path, including the early returns after a
                // failed validation or an already-paid fine.
                oServizi.Dispose();
            }
        }

		/// <summary>
		/// Checks run in sequence and the first one to fail shows its own toast and returns false.
		/// For example, a missing company fails at the empty-field check before the email
		/// comparison is reached.
		/// </summary>
		public bool ControlloValiditaForm()
		{
            if (string.IsNullOrWhiteSpace(this.ViewModel.MyDatiVerbale.NumeroVerbale) ||
                string.IsNullOrWhiteSpace(this.ViewModel.MyDatiVerbale.NomeCognomeContravvenzionato) ||
                string.IsNullOrWhiteSpace(this.ViewModel.MyDatiVerbale.Societa) ||
                string.IsNullOrWhiteSpace(this.ViewModel.MyDatiVerbale.EmailInvioRicevuta) ||
                string.IsNullOrWhiteSpace(this.entryRipetiEmail.Text))
            {
                Acr.UserDialogs.UserDialogs.Instance.Toast("I campi sono obbligatori.");

                this.entryNumeroVerbale.PlaceholderColor = Color.Red;
				this.entryNomeCognomeContravvenzionato.PlaceholderColor = Color.Red;
				this.entrySocieta.PlaceholderColor = Color.Red;
				this.entryEmail.PlaceholderColor = Color.Red;
				this.entryRipetiEmail.PlaceholderColor = Color.Red;

				return false;
			}

			if (string.Compare(this.ViewModel.MyDatiVerbale.EmailInvioRicevuta, this.entryRipetiEmail.Text) != 0)
			{
				Acr.UserDialogs.UserDialogs.Instance.Toast("Gli indirizzi email non coincidono.");

                this.entryEmail.PlaceholderColor = Color.Red;
				this.entryRipetiEmail.PlaceholderColor = Color.Red;

				return false;
			}

			if (!this.emailValidator1.IsValid || !this.emailValidator2.IsValid)
			{
				Acr.UserDialogs.UserDialogs.Instance.Toast("Campo/i email non valido.");

				return false;
			}

            // The company must match the configured name, ignoring case.
            if (this.ViewModel.MyDatiVerbale.Societa.ToLower() != VG.configurazione.societaPagamentoVerbale.ToLower())
            {
                Acr.UserDialogs.UserDialogs.Instance.Toast("Società non riconosciuta.");

                return false;
            }

            // Zero and negative amounts are both rejected.
            if (this.ViewModel.MyDatiVerbale.Importo <= 0)
            {
                Acr.UserDialogs.UserDialogs.Instance.Toast("Importo non valido.");

                return false;
            }

            return true;
		}

		/// <summary>
		/// Focusing any entry turns all five placeholders back from red to silver.
		/// </summary>
		private void OnFocusEntry(object sender, FocusEventArgs e)
		{
			this.entryNumeroVerbale.PlaceholderColor = Color.Silver;
			this.entryNomeCognomeContravvenzionato.PlaceholderColor = Color.Silver;
			this.entrySocieta.PlaceholderColor = Color.Silver;
			this.entryEmail.PlaceholderColor = Color.Silver;
			this.entryRipetiEmail.PlaceholderColor = Color.Silver;
		}

        private async void ItemInfoClicked(object sender, EventArgs e)
        {
            // The configured text stores line breaks as the literal characters backslash-n, which
            // become real newlines here.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Popup.PopupInfoPagamentoVerbali(VG.configurazione.testoInfoPagamentoVerbali.Replace(@"\n", "\n")));
        }

        private void entrySocieta_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing the first three characters of the configured company name, in any case, fills
            // in the full name. For example, with the name "Abcdef", typing "aBc" makes the entry
            // read "Abcdef".
            if (e.NewTextValue != null)
            {
                if (e.NewTextValue.ToLower() == VG.configurazione.societaPagamentoVerbale.ToLower().Substring(0, 3))
                {
                    ((Entry)sender).Text = VG.configurazione.societaPagamentoVerbale;
                }
            }
        }
    }
}
