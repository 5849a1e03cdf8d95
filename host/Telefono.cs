// The phone's part: starts App, shows its pages as text, delivers the user's commands and sends each
// page's Appearing/Disappearing as a phone would. The web view stand-in fetches its page address,
// following redirects, and raises Navigating and Navigated with the final address.
using System.Globalization;
using System.Reflection;
using System.Text;
using Acr.UserDialogs;
using PriroRel.Models;
using PriroRel.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing.Net.Mobile.Forms;

namespace PriroRel.Host
{
    /// <summary>
    /// Drives the app from text commands the way a phone would. The constructor installs the
    /// main-thread queue and the platform services, builds App and waits for it to settle. Each
    /// line given to Esegui goes through Comando, which finds a view with Trova and acts on it.
    /// AggiornaPagine then enables the pages, sends Appearing/Disappearing when the current page
    /// changes and starts fetches for web views. Attendi drains the queue until the app is quiet.
    /// Alerts from pages wait in avvisi until answered with yes or no, and Schermo prints the page,
    /// its toolbar and any popups through Stampa and Elementi.
    /// </summary>
    public class Telefono
    {
        /// <summary>
        /// Set by QuitApplication and ChiusuraApp and cleared by the constructor; it ends both
        /// Attendi's loop and the program's read loop.
        /// </summary>
        public static bool AppChiusa;
        public const string Comandi = "screen | menu [N] | type NAME TEXT | tap NAME | row LIST N | pick PICKER N | date NAME dd-MM-yyyy | switch NAME on|off | toolbar N | yes | no | back";

        /// <summary>
        /// Installed as the synchronization context, so Post calls, BeginInvokeOnMainThread and
        /// awaits resumed on this thread all land here and run only inside Attendi.
        /// </summary>
        readonly CodaPrincipale coda = new();
        /// <summary>
        /// Unanswered alerts, oldest first. While any is here, Attendi stops treating open loading
        /// dialogs and fetches as busy, so the user gets control back to answer.
        /// </summary>
        readonly List<AlertArguments> avvisi = new();
        /// <summary>
        /// The last URL fetched for each web view, so a view's page is fetched once per change of
        /// its Source.
        /// </summary>
        readonly Dictionary<WebView, string> pagineWeb = new();
        /// <summary>
        /// Fetches still in flight; Attendi keeps waiting while this is above zero.
        /// </summary>
        int webInCorso;
        /// <summary>
        /// The page that last received SendAppearing; it is null until the first pass.
        /// </summary>
        Page mostrata;

        public Telefono(string indirizzoApi)
        {
            // This must come before App is built, so that awaits begun during startup resume on
            // the queue.
            SynchronizationContext.SetSynchronizationContext(coda);
            Device.PlatformServices = new Piattaforma(coda);
            DependencyService.Register<ISystemResourcesProvider, RisorseDiSistema>();
            DependencyService.Register<Interfaces.ICloseApp, ChiusuraApp>();
            // Unsubscribing first stops a second Telefono from adding another handler under the
            // same key, which would record every alert twice.
            MessagingCenter.Unsubscribe<Page, AlertArguments>(typeof(Telefono), Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Telefono), Page.AlertSignalName, (pagina, avviso) =>
            {
                avvisi.Add(avviso);
                Console.WriteLine($"[avviso] {avviso.Title}: {avviso.Message} ({string.Join(" / ", new[] { avviso.Accept, avviso.Cancel }.Where(x => x != null))})");
            });
            AppChiusa = false;
            // Set before App is constructed, so every Servizi request from then on goes to this
            // address.
            VG.basicUrl = indirizzoApi;
            new App();
            Attendi();
        }

        Page Corrente()
        {
            Page p = App.root.Detail;
            // Returns the detail page, or the top of its navigation stack when the detail is a
            // NavigationPage.
            return p is NavigationPage np ? np.CurrentPage : p;
        }

        /// <summary>Sends Appearing/Disappearing, enables the shown pages and starts web page fetches.</summary>
        void AggiornaPagine()
        {
            // Runs on every pass, so pages pushed since the previous pass are enabled too.
            foreach (var p in new Page[] { App.root, App.root.Master, App.root.Detail }.Concat(App.root.Detail.Navigation.NavigationStack).Concat(PopupNavigation.Instance.PopupStack))
                p.IsPlatformEnabled = true;
            var c = Corrente();
            // The pair is sent only when the current page changes, Disappearing to the old page
            // before Appearing to the new one. On the first pass mostrata is null, so only
            // Appearing is sent.
            if (c != mostrata)
            {
                mostrata?.SendDisappearing();
                mostrata = c;
                c.SendAppearing();
            }
            // A web view is fetched when it has never been fetched or its URL has changed. Sources
            // that are not URLs are never fetched.
            foreach (var w in Elementi(c).OfType<WebView>())
                if (w.Source is UrlWebViewSource s && (!pagineWeb.TryGetValue(w, out var u) || u != s.Url))
                    Carica(w, s);
        }

        async void Carica(WebView w, UrlWebViewSource s)
        {
            // The URL is recorded before the first await, so an AggiornaPagine that runs while the
            // fetch is pending does not start it again.
            pagineWeb[w] = s.Url;
            // This keeps Attendi waiting until the continuation, which resumes on the queue, has
            // raised both navigation events.
            webInCorso++;
            try
            {
                using var risposta = await Piattaforma.Http.GetAsync(s.Url);
                // After redirects, the request holds the last address asked for, so Navigating and
                // Navigated report that address rather than Source's.
                string finale = risposta.RequestMessage.RequestUri.ToString();
                Console.WriteLine($"[web] {finale}: {await risposta.Content.ReadAsStringAsync()}");
                ((IWebViewController)w).SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, s, finale));
                ((IWebViewController)w).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, s, finale, risposta.IsSuccessStatusCode ? WebNavigationResult.Success : WebNavigationResult.Failure));
            }
            catch (HttpRequestException e)
            {
                // On a request failure neither event is raised, and finally still lowers the
                // count.
                Console.WriteLine($"[web] {s.Url}: {e.Message}");
            }
            finally { webInCorso--; }
        }

        /// <summary>Runs the main queue until no loading dialog or page fetch is open (or an alert waits) and it is quiet.</summary>
        public void Attendi()
        {
            // Quiet means 100 ms with no non-timer job. The 30 s limit ends the wait even if the
            // app stays busy.
            var quiete = DateTime.Now.AddMilliseconds(100);
            var limite = DateTime.Now.AddSeconds(30);
            while (DateTime.Now < limite && !AppChiusa)
            {
                // A waiting alert overrides busy. With a loading dialog open and an alert pending,
                // the wait ends once things are quiet so the user can answer.
                bool occupato = (UserDialogs.Instance.LoadingAperti > 0 || webInCorso > 0) && avvisi.Count == 0;
                if (!occupato && DateTime.Now > quiete)
                    return;
                // Waits at most 10 ms, so the time checks above still run when the queue is empty.
                if (coda.Coda.TryTake(out var lavoro, 10))
                {
                    lavoro.azione();
                    // Timer jobs, such as a one-second countdown, neither refresh the pages nor
                    // push back the quiet time. Otherwise a running timer would hold every wait to
                    // the 30 s limit.
                    if (!lavoro.timer)
                    {
                        AggiornaPagine();
                        quiete = DateTime.Now.AddMilliseconds(100);
                    }
                }
            }
        }

        public void Esegui(string riga)
        {
            // Splits into at most three parts: the command, its first argument and the rest as is.
            // So "type nota due parole" gives ["type", "nota", "due parole"], and text may contain
            // spaces.
            var parti = riga.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parti.Length == 0)
                return;
            try
            {
                // Only the command is lower-cased; the arguments keep their case.
                Comando(parti[0].ToLowerInvariant(), parti.Skip(1).ToArray());
                AggiornaPagine();
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is InvalidOperationException || e is IndexOutOfRangeException)
            {
                // Lands here for a missing argument (IndexOutOfRangeException from a[0]), a bad
                // number, an out-of-range index or an unknown name. Any other exception leaves
                // Esegui.
                Console.WriteLine("[?] " + e.Message);
            }
            // Runs whether or not the command failed, so the work it queued finishes before the
            // next line is read.
            Attendi();
        }

        void Comando(string comando, string[] a)
        {
            switch (comando)
            {
                case "screen":
                    // Lets the app settle first, so the printout reflects finished work.
                    Attendi();
                    Schermo();
                    break;
                case "menu":
                    var voci = ((RootPageMaster)App.root.Master).ListView;
                    var elenco = VG.RootPageMasterViewModelGlobal.MenuItems;
                    // With no number, the menu opens and its entries are listed by index. With a
                    // number, that entry is selected in the menu's list, as a tap would.
                    if (a.Length == 0)
                    {
                        App.root.IsPresented = true;
                        for (int i = 0; i < elenco.Count; i++)
                            Console.WriteLine($"  {i}: {elenco[i].Titolo}");
                    }
                    else
                        voci.SelectedItem = elenco[int.Parse(a[0])];
                    break;
                case "type":
                    var entry = Trova<Entry>(a[0]);
                    entry.Focus();
                    // Focus comes before the text, so focus handlers run first. Then Text is
                    // replaced, with an empty string when no text is given.
                    entry.Text = a.Length > 1 ? a[1] : "";
                    break;
                case "tap":
                    // Esegui splits a button text that contains spaces, and joining the parts back
                    // finds it again: "tap Invia richiesta" looks for "Invia richiesta".
                    var vista = Trova<View>(a.Length > 1 ? a[0] + " " + a[1] : a[0]);
                    // Buttons get Clicked. Other views fire every TapGestureRecognizer they hold,
                    // and a view with none does nothing.
                    if (vista is Button b)
                        ((IButtonController)b).SendClicked();
                    else
                        foreach (var g in vista.GestureRecognizers.OfType<TapGestureRecognizer>())
                            g.SendTapped(vista);
                    break;
                case "row":
                    var lista = Trova<ListView>(a[0]);
                    // N counts from 0 in ItemsSource order, the same numbering Stampa prints. A
                    // null ItemsSource or an N past the end throws an ArgumentException, which
                    // Esegui reports.
                    lista.SelectedItem = lista.ItemsSource.Cast<object>().ElementAt(int.Parse(a[1]));
                    break;
                case "pick": Trova<Picker>(a[0]).SelectedIndex = int.Parse(a[1]); break;
                case "date": Trova<DatePicker>(a[0]).Date = DateTime.ParseExact(a[1], "dd-MM-yyyy", CultureInfo.InvariantCulture); break;
                // Any word other than "on" turns the switch off.
                case "switch": Trova<Switch>(a[0]).IsToggled = a[1] == "on"; break;
                // Uses the same index that Schermo prints for each toolbar item.
                case "toolbar": ((IMenuItemController)Corrente().ToolbarItems[int.Parse(a[0])]).Activate(); break;
                case "yes":
                case "no":
                    // Alerts are answered oldest first.
                    if (avvisi.Count == 0)
                        throw new InvalidOperationException("nessun avviso aperto");
                    var avviso = avvisi[0];
                    avvisi.RemoveAt(0);
                    // "yes" resolves the alert with true and "no" with false.
                    avviso.SetResult(comando == "yes");
                    break;
                case "back":
                    // An open popup is closed first; only when none is open does back reach the
                    // root page.
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                        PopupNavigation.Instance.PopAsync();
                    else
                        App.root.SendBackButtonPressed();
                    break;
                default: Console.WriteLine("[?] comandi: " + Comandi); break;
            }
        }

        /// <summary>The named view (its x:Name, or a button's text) of the open popup, else of the shown page.</summary>
        T Trova<T>(string nome) where T : View
        {
            // Popups are tried topmost first. Because of the break, while a popup is open only the
            // topmost one is searched and the page behind it never is.
            foreach (Page p in PopupNavigation.Instance.PopupStack.AsEnumerable().Reverse().Append(Corrente()))
            {
                // Only visible views match, either by the name of the page field that holds them
                // or, for buttons, by their exact text.
                var v = Elementi(p).OfType<T>().FirstOrDefault(e => e.IsVisible && (Nome(p, e) == nome || (e as Button)?.Text == nome));
                if (v != null)
                    return v;
                if (PopupNavigation.Instance.PopupStack.Contains(p))
                    break;
            }
            // Esegui reports this as an unknown name.
            throw new ArgumentException($"nessun {typeof(T).Name} '{nome}' sullo schermo");
        }

        /// <summary>
        /// Finds a private instance field of the page's type that holds this same instance, which
        /// is where x:Name views are kept. Returns null when no field holds it.
        /// </summary>
        static string Nome(Page p, Element e) =>
            p.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).FirstOrDefault(f => f.GetValue(p) == e)?.Name;

        /// <summary>The visible elements of a page, parents first.</summary>
        static IEnumerable<Element> Elementi(Element e)
        {
            // A hidden element hides its whole subtree.
            if (e is VisualElement ve && !ve.IsVisible)
                yield break;
            yield return e;
            // List rows are not walked here; Stampa builds them from the template instead.
            if (e is ListView)
                yield break;
            foreach (var figlio in ((IElementController)e).LogicalChildren)
                foreach (var x in Elementi(figlio))
                    yield return x;
        }

        void Schermo()
        {
            if (App.root.IsPresented)
                Console.WriteLine("(menu aperto: 'menu N' sceglie una voce)");
            var pagina = Corrente();
            Console.WriteLine($"== {pagina.Title}");
            Stampa(pagina);
            // These are the indexes that "toolbar N" uses.
            for (int i = 0; i < pagina.ToolbarItems.Count; i++)
                Console.WriteLine($"[toolbar {i}] {pagina.ToolbarItems[i].Text ?? pagina.ToolbarItems[i].IconImageSource?.ToString()}");
            // Popups are printed bottom to top, after the page.
            foreach (var popup in PopupNavigation.Instance.PopupStack)
            {
                Console.WriteLine("== popup");
                Stampa(popup);
            }
        }

        static void Stampa(Page p)
        {
            foreach (var e in Elementi(p))
            {
                // The name may be null; Image views and tappable views are printed only when they
                // have one.
                string nome = Nome(p, e);
                switch (e)
                {
                    case Label l when !string.IsNullOrEmpty(l.Text): Console.WriteLine(l.Text); break;
                    // A password shows one '*' per character.
                    case Entry en: Console.WriteLine($"[entry {nome}] {en.Placeholder}: {(en.IsPassword ? new string('*', en.Text?.Length ?? 0) : en.Text)}"); break;
                    case Button b: Console.WriteLine($"[button] {b.Text}{(b.IsEnabled ? "" : " (disabilitato)")}"); break;
                    case Switch s: Console.WriteLine($"[switch {nome}] {(s.IsToggled ? "on" : "off")}"); break;
                    case Picker pk: Console.WriteLine($"[picker {nome}] {pk.SelectedItem} ({string.Join(", ", pk.Items.Select((x, i) => i + ": " + x))})"); break;
                    case DatePicker d: Console.WriteLine($"[date {nome}] {d.Date:dd-MM-yyyy} ({d.MinimumDate:dd-MM-yyyy} .. {d.MaximumDate:dd-MM-yyyy})"); break;
                    case WebView w: Console.WriteLine($"[web] {(w.Source as UrlWebViewSource)?.Url}"); break;
                    // Uses Write, not WriteLine, because CodiceQr already ends each row with a
                    // line break.
                    case ZXingBarcodeImageView qr when !string.IsNullOrEmpty(qr.BarcodeValue): Console.Write(CodiceQr(qr)); break;
                    case Image i when nome != null: Console.WriteLine($"[image {nome}] {i.Source}"); break;
                    case ListView lv:
                        Console.WriteLine($"[list {nome}]");
                        int n = 0;
                        foreach (var riga in lv.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
                        {
                            // Each row gets a fresh cell from the template, bound to its item, so
                            // the printed texts are what the bindings produce.
                            var cella = (ViewCell)lv.ItemTemplate.CreateContent();
                            cella.BindingContext = riga;
                            // Keeps labels that have text and file images, in order; every other
                            // element becomes null and is dropped below.
                            var testi = Elementi(cella.View).Select(x => x is Label t && !string.IsNullOrEmpty(t.Text) ? t.Text : x is Image im && im.Source is FileImageSource f ? "(" + f.File + ")" : null);
                            Console.WriteLine($"  {n++}: {string.Join(" | ", testi.Where(t => t != null))}");
                        }
                        break;
                    // This case comes last, so views matched above never reach it; it covers named
                    // views that have a tap recognizer.
                    case View v when nome != null && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(): Console.WriteLine($"[tap {nome}]"); break;
                }
            }
        }

        /// <summary>The QR code at one character pair per module, read off the module size of its top-left finder.</summary>
        static string CodiceQr(ZXingBarcodeImageView qr)
        {
            var m = qr.Matrice;
            // This is the first row with any set module, and x0 below is its first set column: the
            // top-left corner of the top-left finder. A matrix with no set module throws
            // InvalidOperationException here, which Esegui reports.
            int y0 = Enumerable.Range(0, m.Height).First(y => Enumerable.Range(0, m.Width).Any(x => m[x, y]));
            int x0 = Enumerable.Range(0, m.Width).First(x => m[x, y0]);
            // The finder's top edge is 7 modules wide, so its run divided by 7 gives the module
            // size; a 28-pixel run gives lato 4.
            int lato = Enumerable.Range(x0, m.Width - x0).TakeWhile(x => m[x, y0]).Count() / 7;
            var testo = new StringBuilder();
            // Samples each module at its centre and stops at the same margin on the far side. With
            // y0 = 8, lato 4 and height 116, it reads rows 10, 14, … 106.
            for (int y = y0 + lato / 2; y < m.Height - y0; y += lato)
            {
                for (int x = x0 + lato / 2; x < m.Width - x0; x += lato)
                    testo.Append(m[x, y] ? "██" : "  ");
                testo.AppendLine();
            }
            return testo.ToString();
        }
    }
}
