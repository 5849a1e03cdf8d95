/*
 * Fills a reservation print page from the booking held in VG.datiPrenotazione and the settings in
 * VG.configurazione. The constructor builds the XAML, creates a countdown view model as binding
 * context, adds a QR code of the encrypted booking id, and picks one of three display states from
 * two flags. Each time the page appears it starts the countdown and a looping scale-and-rotate
 * animation; when it disappears it stops both. The state method only shows controls and sets their
 * text, so any control it leaves alone keeps the visibility it already had.
 */
using System;
using System.Threading.Tasks;
using PriroRel.Converter;
using PriroRel.Models;
using PriroRel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace PriroRel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StampaPrenotazione : ContentPage
    {
        /// <summary>
        /// Created in InizializzaPagina and also used as BindingContext, so the QR code's IsVisible
        /// binding reads from this same instance.
        /// </summary>
        CountDownScadenzaViewModel ViewModel;

        /// <summary>
        /// InitializeComponent must run first, because InizializzaPagina uses the named XAML
        /// controls such as gridStampaPrenotazione, which exist only after it.
        /// </summary>
        public StampaPrenotazione(bool prenotazioneNuova, bool prenotazionePagata)
        {
            InitializeComponent();

            InizializzaPagina(prenotazioneNuova, prenotazionePagata);
        }

        /// <summary>
        /// Runs each time the page appears, after the constructor. It starts the countdown whatever
        /// the payment flag was, and it restarts the animations that OnDisappearing aborted.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel.AvviaCountDown();
            AvviaAnimazione();
        }

        /// <summary>
        /// The method is async void, so the caller does not wait for it. The countdown stop and the
        /// animation aborts happen only after the Android delay has passed.
        /// </summary>
        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            //workaround android issue - https://github.com/xamarin/Xamarin.Forms/issues/9363
            if (Device.RuntimePlatform.ToLower() == "android")
            {
                await Task.Delay(100);
            }

            ViewModel.StoppaCountDown();
            // These handle names must match the ones given to Commit in AvviaAnimazione, or the
            // looping animations keep running after the page is gone.
            this.AbortAnimation("animazione1");
            this.AbortAnimation("animazione2");
        }

        /// <summary>
        /// Both animations belong to the page, run for 2000 ms with a frame every 16 ms, and repeat
        /// forever because the repeat callback always returns true. Each cycle starts again from
        /// the start value, so the scale grows from 1 to 2 and then jumps back to 1.
        /// </summary>
        public void AvviaAnimazione()
        {
            // SinIn shapes the scale from 1 to 2 inside the child animation. The Linear easing
            // passed to Commit applies on top of that.
            var scala = new Xamarin.Forms.Animation(v => ImmagineAnimata.Scale = v, 1, 2, Easing.SinIn);
            var rotazione = new Xamarin.Forms.Animation(v => ImmagineAnimata.Rotation = v, 0, 360);

            scala.Commit(this, "animazione1", 16, 2000, Easing.Linear, null,
                () => true);

            rotazione.Commit(this, "animazione2", 16, 2000, null, null,
                () => true);
        }

        /// <summary>
        /// Builds the page state once, from the constructor. The two flags map to three states: a
        /// new paid booking, a new unpaid booking, or any booking that is not new. A booking that
        /// is not new always counts as opened from the history, whatever its paid flag.
        /// </summary>
        public void InizializzaPagina(bool prenotazioneNuova, bool prenotazionePagata)
        {
            Title = " Stampa Prenotazione";
            // The chained assignment keeps the field and the binding context on the same object.
            BindingContext = ViewModel = new CountDownScadenzaViewModel();


            // An unpaid booking has its countdown stopped here. OnAppearing still calls
            // AvviaCountDown later.
            if (prenotazionePagata == false)
            {
                ViewModel.StoppaCountDown();
            }

            ZXingBarcodeImageView barcode = new ZXingBarcodeImageView
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 170,
                WidthRequest = 170,
                AutomationId = "zxingBarcodeImageView",
            };
            barcode.BarcodeFormat = ZXing.BarcodeFormat.QR_CODE;
            // The bitmap is rendered at 170x170, the same as the view's size request, with a quiet
            // zone of 1 module.
            barcode.BarcodeOptions.Width = 170;
            barcode.BarcodeOptions.Height = 170;
            barcode.BarcodeOptions.Margin = 1;
            // The QR code encodes the encrypted booking id exactly as it is stored, with no
            // further change.
            barcode.BarcodeValue = VG.datiPrenotazione.idCriptato;
            // The two-way binding goes through InverseBoolConverter. When the view model's
            // IsVisible is true the QR code is hidden, and when it is false the QR code is shown.
            barcode.SetBinding(Image.IsVisibleProperty, "IsVisible", BindingMode.TwoWay, new InverseBoolConverter(), null);

            // Grid.Children.Add(view, left, top) puts the code in column 0, row 3. The span that
            // follows stretches it across two columns.
            gridStampaPrenotazione.Children.Add(barcode, 0, 3);
            Grid.SetColumnSpan(barcode, 2);

            qrCodeNonValido.Source = ImageSource.FromFile("qrCode_error.png");

            if (prenotazioneNuova == true)
            {
                if (prenotazionePagata == true)
                {
                    ImpostaPaginaInBaseAStato("prenotazioneNuovaPagata");
                }
                else
                {
                    ImpostaPaginaInBaseAStato("prenotazioneNuovaNonPagata");
                }
            }
            else
            {
                ImpostaPaginaInBaseAStato("prenotazioneSelezionataDaStorico");
            }

        }

        /// <summary>
        /// Chooses what to show from a fixed state string. A string that matches none of the three
        /// cases changes nothing. The paid branch and the history branch fill the details in the
        /// same way and differ only in the outcome banner.
        /// </summary>
        public void ImpostaPaginaInBaseAStato(string stato)
        {
            if (stato == "prenotazioneNuovaPagata")
            {
                esitoPrenotazione_Stack.IsVisible = true;
                esitoPrenotazione_Image.IsVisible = true;
                esitoPrenotazione_Image.Source = ImageSource.FromFile("ok.png");
                esitoPrenotazione_Testo.IsVisible = true;
                esitoPrenotazione_Testo.Text = "Prenotazione effettuata con successo";

                descrizioneTitolo.Text = VG.datiPrenotazione.Titolo.Descrizione;
                // The F2 format always gives two decimals, using the current culture's separator,
                // so a cost of 1.5 shows as 1.50 or 1,50.
                labelCostoTitolo.Text = $"{VG.datiPrenotazione.Titolo.Costo:F2}";

                // A title with FlgTitolo "A" gets a validity period from start to end date plus
                // the holder, card and issue-date rows. Any other value shows a single date and a
                // time slot instead.
                if (VG.datiPrenotazione.Titolo.FlgTitolo == "A")
                {
                    labelCosto.Text = VG.datiPrenotazione.Titolo.DescTariffa + ":";
                    descrizioneArea.IsVisible = true;
                    descrizioneArea.Text = VG.configurazione.descrizioneAreaStampaPrenotazione;
                    LabelValidita1.Text = "Inizio validità:";
                    Validita1.Text = VG.datiPrenotazione.DataInizioVal.ToString("dd/MM/yyyy");
                    LabelValidita2.Text = "Fine validità:";
                    Validita2.Text = VG.datiPrenotazione.DataFineVal.ToString("dd/MM/yyyy");

                    ImageUtente.IsVisible = true;
                    LabelUtente.IsVisible = true;
                    NominativoUtente.IsVisible = true;
                    NominativoUtente.Text = VG.datiPrenotazione.Prenotato.Cognome + " " + VG.datiPrenotazione.Prenotato.Nome;

                    ImageTessera.IsVisible = true;
                    LabelTessera.IsVisible = true;
                    NumeroTessera.IsVisible = true;
                    NumeroTessera.Text = VG.datiPrenotazione.NumeroTessera;

                    // When FlgInteraRete is "1" the page shows the company and line stored on the
                    // booking. Otherwise it shows the two fixed texts from the configuration.
                    if (VG.datiPrenotazione.Titolo.FlgInteraRete == "1")
                    {
                        ImageAzienda.IsVisible = true;
                        LabelAzienda.IsVisible = true;
                        DescAzienda.IsVisible = true;
                        DescAzienda.Text = VG.datiPrenotazione.DescAziendaAbbonamento;
                        ImageLinea.IsVisible = true;
                        LabelLinea.IsVisible = true;
                        DescLinea.IsVisible = true;
                        DescLinea.Text = VG.datiPrenotazione.DescLineaAbbonamento;
                    }
                    else
                    {
                        DescLineaAbbonamentoArea1.IsVisible = true;
                        DescLineaAbbonamentoArea2.IsVisible = true;
                        DescLineaAbbonamentoArea1.Text = VG.configurazione.descrizioneLineaAbbonamentoArea1;
                        DescLineaAbbonamentoArea2.Text = VG.configurazione.descrizioneLineaAbbonamentoArea2;

                    }

                    ImageDataEmissione.IsVisible = true;
                    LabelDataEmissione.IsVisible = true;
                    DataEmissione.IsVisible = true;
                    // Uses 24-hour time, so a booking made at 2:05 pm shows 14:05:00.
                    DataEmissione.Text = VG.datiPrenotazione.DataPrenotazione.ToString("dd/MM/yyyy HH:mm:ss");
                    FooterStampaBiglietto.IsVisible = true;
                    FooterStampaBiglietto.Text = VG.configurazione.footerStampaBiglietto;
                }
                else
                {
                    labelCosto.Text = "Costo:";
                    LabelValidita1.Text = "Data validità:";
                    Validita1.Text = VG.datiPrenotazione.DataInizioVal.ToString("dd/MM/yyyy");
                    LabelValidita2.Text = "Ora validità:";
                    // Builds the time slot from departure and arrival, for example 08:15 and 09:40
                    // give "08:15 - 09:40".
                    Validita2.Text = VG.datiPrenotazione.OraPartenza.ToString("HH:mm") + " - " + VG.datiPrenotazione.OraArrivo.ToString("HH:mm");
                }


                // The series/progressive row appears only when Serie is not null and N_Progressivo
                // has a value above zero. For example, Serie "B" with 42 gives "B/42", while a
                // progressive of 0 or null leaves the row as it was.
                if (VG.datiPrenotazione.Serie != null)
                {
                    if (VG.datiPrenotazione.N_Progressivo.HasValue)
                    {
                        if (VG.datiPrenotazione.N_Progressivo.Value > 0)
                        {
                            ImageSerieProgressivo.IsVisible = true;
                            LabelSerieProgressivo.IsVisible = true;
                            SerieProgressivo.IsVisible = true;
                            SerieProgressivo.Text = VG.datiPrenotazione.Serie + "/" + VG.datiPrenotazione.N_Progressivo.Value;
                        }
                    }
                }
            }
            else if (stato == "prenotazioneNuovaNonPagata")
            {
                esitoPrenotazione_Stack.IsVisible = true;
                esitoPrenotazione_Image.IsVisible = true;
                esitoPrenotazione_Image.Source = ImageSource.FromFile("ko.png");
                esitoPrenotazione_Testo.IsVisible = true;
                esitoPrenotazione_Testo.Text = "Gentile cliente, non è stato possibile generare la sua richiesta. Contatti l'assistenza indicando il seguente codice:";
                esitoPrenotazione_Guid.IsVisible = true;
                esitoPrenotazione_Guid.Text = VG.datiPrenotazione.GuidWeb;
                DettagliPrenotazione.IsVisible = false;
            }
            else if (stato == "prenotazioneSelezionataDaStorico")
            {
                esitoPrenotazione_Stack.IsVisible = false;
                esitoPrenotazione_Image.IsVisible = false;
                esitoPrenotazione_Testo.IsVisible = false;

                descrizioneTitolo.Text = VG.datiPrenotazione.Titolo.Descrizione;
                labelCostoTitolo.Text = $"{VG.datiPrenotazione.Titolo.Costo:F2}";

                if (VG.datiPrenotazione.Titolo.FlgTitolo == "A")
                {
                    labelCosto.Text = VG.datiPrenotazione.Titolo.DescTariffa + ":";
                    descrizioneArea.IsVisible = true;
                    descrizioneArea.Text = VG.configurazione.descrizioneAreaStampaPrenotazione;
                    LabelValidita1.Text = "Inizio validità:";
                    Validita1.Text = VG.datiPrenotazione.DataInizioVal.ToString("dd/MM/yyyy");
                    LabelValidita2.Text = "Fine validità:";
                    Validita2.Text = VG.datiPrenotazione.DataFineVal.ToString("dd/MM/yyyy");

                    ImageUtente.IsVisible = true;
                    LabelUtente.IsVisible = true;
                    NominativoUtente.IsVisible = true;
                    NominativoUtente.Text = VG.datiPrenotazione.Prenotato.Cognome + " " + VG.datiPrenotazione.Prenotato.Nome;

                    ImageTessera.IsVisible = true;
                    LabelTessera.IsVisible = true;
                    NumeroTessera.IsVisible = true;
                    NumeroTessera.Text = VG.datiPrenotazione.NumeroTessera;

                    if (VG.datiPrenotazione.Titolo.FlgInteraRete == "1")
                    {
                        ImageAzienda.IsVisible = true;
                        LabelAzienda.IsVisible = true;
                        DescAzienda.IsVisible = true;
                        DescAzienda.Text = VG.datiPrenotazione.DescAziendaAbbonamento;
                        ImageLinea.IsVisible = true;
                        LabelLinea.IsVisible = true;
                        DescLinea.IsVisible = true;
                        DescLinea.Text = VG.datiPrenotazione.DescLineaAbbonamento;
                    }
                    else
                    {
                        DescLineaAbbonamentoArea1.IsVisible = true;
                        DescLineaAbbonamentoArea2.IsVisible = true;
                        DescLineaAbbonamentoArea1.Text = VG.configurazione.descrizioneLineaAbbonamentoArea1;
                        DescLineaAbbonamentoArea2.Text = VG.configurazione.descrizioneLineaAbbonamentoArea2;

                    }


                    ImageDataEmissione.IsVisible = true;
                    LabelDataEmissione.IsVisible = true;
                    DataEmissione.IsVisible = true;
                    DataEmissione.Text = VG.datiPrenotazione.DataPrenotazione.ToString("dd/MM/yyyy HH:mm:ss");
                    FooterStampaBiglietto.IsVisible = true;
                    FooterStampaBiglietto.Text = VG.configurazione.footerStampaBiglietto;
                }
                else
                {
                    labelCosto.Text = "Costo:";
                    LabelValidita1.Text = "Data validità:";
                    Validita1.Text = VG.datiPrenotazione.DataInizioVal.ToString("dd/MM/yyyy");
                    LabelValidita2.Text = "Ora validità:";
                    Validita2.Text = VG.datiPrenotazione.OraPartenza.ToString("HH:mm") + " - " + VG.datiPrenotazione.OraArrivo.ToString("HH:mm");
                }

                if (VG.datiPrenotazione.Serie != null)
                {
                    if (VG.datiPrenotazione.N_Progressivo.HasValue)
                    {
                        if (VG.datiPrenotazione.N_Progressivo.Value > 0)
                        {
                            ImageSerieProgressivo.IsVisible = true;
                            LabelSerieProgressivo.IsVisible = true;
                            SerieProgressivo.IsVisible = true;
                            SerieProgressivo.Text = VG.datiPrenotazione.Serie + "/" + VG.datiPrenotazione.N_Progressivo.Value;
                        }
                    }
                }

            }

        }
    }
}
