/*
 * A form page that collects the data needed to book a subscription. On construction it shows the
 * line and company fields only for network-wide tickets, whose FlgInteraRete is "1". When one of
 * these fields is shown, it fills the company picker from a semicolon-separated configuration
 * string. On the book button, ControlloValiditaForm must pass first, and as it passes it writes
 * the validity start date into the shared VG.datiPrenotazione. The handler then copies the
 * remaining fields into that same object, saves it through Servizi and replaces this page with the
 * payment page.
 */
using PriroRel.Converter;
using PriroRel.Models;
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroRel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DatiAbbonamento : ContentPage
    {
		public DatiAbbonamento()
		{
			InitializeComponent ();
			// Runs after InitializeComponent because it uses named controls that exist only once
			// the XAML is loaded.
			Inizializza();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}

		private void Inizializza()
		{
			//se il titolo è di rete mostro linea e azienda
			if(VG.titoloPrenotato.FlgInteraRete == "1")
			{
				this.entryLinea.IsVisible = true;
				this.stackSocieta.IsVisible = true;
				
				//preparo la picker delle società inserite in configurazione
				if (VG.configurazione.societaAcquistoAbbonamento != null && VG.configurazione.societaAcquistoAbbonamento.Trim().Length > 0)
				{
					// Split keeps empty pieces, so "A;B;" adds three items, the last one empty.
					foreach(string stringa in VG.configurazione.societaAcquistoAbbonamento.Split(';'))
					{
						this.PickerSocieta.Items.Add(stringa);
					}
					// Split always returns at least one piece, so index 0 exists here.
					this.PickerSocieta.SelectedIndex = 0;
				}
			}
			//mostro messaggio informativo con testo in configurazione
			if (VG.configurazione.testoInfoAcquistoAbbonamenti != null && VG.configurazione.testoInfoAcquistoAbbonamenti.Trim().Length > 0)
			{
				this.stackMessaggioInfoAcquistoAbbonamenti.IsVisible = true;
				this.testoMessaggioInfoAcquistoAbbonamenti.Text = VG.configurazione.testoInfoAcquistoAbbonamenti;
			}
		}


		private void OnFocusEntry(object sender, FocusEventArgs e)
		{
			//rimetto il colore originale del placeholder se il campo era in errore
			this.entryNumeroTessera.PlaceholderColor = Color.Silver;
			// Resets every field at once, because validation marks them all red together.
			this.entryNomeTitolareTessera.PlaceholderColor = Color.Silver;
			this.entryMeseAnno.PlaceholderColor = Color.Silver;
			this.entryMeseAnno.TextColor = Color.Default;
			this.entryLinea.PlaceholderColor = Color.Silver;
		}

		private async void OnBtnPrenota_Clicked(object sender, EventArgs e)
		{
			if (!ControlloValiditaForm()) 
				return;

			Servizi oServizi = new Servizi();

			try
			{
				using (Acr.UserDialogs.UserDialogs.Instance.Loading("Sto memorizzando la prenotazione..."))
				{
					//compongo xml dati acquirente
					VG.datiPrenotazione.NumeroTessera = this.entryNumeroTessera.Text;
					VG.datiPrenotazione.Prenotato.Cognome = this.entryNomeTitolareTessera.Text;
					VG.datiPrenotazione.Prenotato.Nome = ""; // sul db PREN_NOME è not null, devo valorizzarlo

					if (VG.titoloPrenotato.FlgInteraRete == "1")
					{ 
						VG.datiPrenotazione.DescLineaAbbonamento = this.entryLinea.Text;
						// SelectedItem is null when the configuration string was empty and the
						// picker has no items, so the company is then stored as null.
						VG.datiPrenotazione.DescAziendaAbbonamento = this.PickerSocieta.SelectedItem?.ToString();
					}

					//memorizzo la prenotazione
					await oServizi.MemorizzaDatiPrenotazione();
																			
					//navigo verso la view del pagamento
					await Navigation.PushAsync(new Pagamento());
					// Removing the form after pushing the payment page means going back from
					// payment skips this page.
					Navigation.RemovePage(this);
				}
			}
			catch (Exception ex)
			{
				await DisplayAlert("ERRORE", ex.Message, "OK");
			}
			finally
			{
				// Disposed in finally, so it is released whether saving succeeded or threw.
				oServizi.Dispose();
			}
		}

		private bool ControlloValiditaForm()
		{
			bool result = true;
								
			//campi obbligatori
			if(string.IsNullOrWhiteSpace(this.entryNumeroTessera.Text) || 
				string.IsNullOrWhiteSpace(this.entryNomeTitolareTessera.Text) || 
				string.IsNullOrWhiteSpace(this.entryMeseAnno.Text))
			{
				// All three are marked red even if only one of them is empty.
				this.entryNumeroTessera.PlaceholderColor = Color.Red;
				this.entryNomeTitolareTessera.PlaceholderColor = Color.Red;
				this.entryMeseAnno.PlaceholderColor = Color.Red;
				result = false;
			}

			//campi obbligatori se titolo di rete
			if(VG.titoloPrenotato.FlgInteraRete == "1" &&
				string.IsNullOrWhiteSpace(this.entryLinea.Text))
			{
				this.entryLinea.PlaceholderColor = Color.Red;
				result = false;
			}

			if(!result)
			{
				Acr.UserDialogs.UserDialogs.Instance.Toast(new Acr.UserDialogs.ToastConfig("I campi sono obbligatori."));
				return false;
			}

			//controllo formato date di validità
			string sMeseAnno = this.entryMeseAnno.Text;
			// Accepts MM/YYYY with months 01 to 12 and years 2020 to 2039. For example "03/2025"
			// passes, while "3/2025" and "13/2025" fail.
			Regex regex = new Regex(@"^((0[1-9])|(1[0-2]))\/((2020)|(20[2-3][0-9]))$");
			if (!regex.IsMatch(sMeseAnno)) //controllo se contiene un mese e un anno corretto
			{
				Acr.UserDialogs.UserDialogs.Instance.Toast(new Acr.UserDialogs.ToastConfig("Controlla il formato del mese/anno."));
				this.entryMeseAnno.TextColor = Color.Red;
				return false;
			}

			DateTime dtOdierna = DateTime.Now;
			// Fixed offsets are valid because the regex guarantees two digits, a slash and four
			// digits.
			int iMese = int.Parse(sMeseAnno.Substring(0, 2));
			int iAnno = int.Parse(sMeseAnno.Substring(3, 4));

			DateTime dtMeseAnno = new DateTime(iAnno, iMese, 1);
			DateTime dtMeseAnnoFine = new DateTime(dtMeseAnno.Year, dtMeseAnno.Month, DateTime.DaysInMonth(dtMeseAnno.Year, dtMeseAnno.Month));

			// The check uses the last day of the month, so the current month is still accepted.
			// For example, "05/2025" entered on 20 May 2025 gives 31 May, which is not before
			// today.
			if (dtMeseAnnoFine < dtOdierna.Date) //controllo che il mese/anno inserito non sia già trascorso
			{
				Acr.UserDialogs.UserDialogs.Instance.Toast(new Acr.UserDialogs.ToastConfig("Il periodo di validità non è corretto."));
				this.entryMeseAnno.TextColor = Color.Red;
				return false;
			}

			//inserisco data inizio validità
			VG.datiPrenotazione.DataInizioVal = dtMeseAnno;

			return true;
		}
	}
}
