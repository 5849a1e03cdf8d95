// The phone's platform services, which Xamarin.Forms needs from the platform project: the main-thread
// queue that awaits return to, timers, the animation ticker, named sizes and system resources.
using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PriroRel.Host
{
    /// <summary>The main thread's queue; timer work is marked: it only updates bound values, so it neither counts as activity nor changes pages.</summary>
    public class CodaPrincipale : SynchronizationContext
    {
        public readonly BlockingCollection<(Action azione, bool timer)> Coda = new();
        public Thread Principale = Thread.CurrentThread;

        public override void Post(SendOrPostCallback d, object state) => Coda.Add((() => d(state), false));
        public override void Send(SendOrPostCallback d, object state) => d(state);
    }

    public class Piattaforma : IPlatformServices
    {
        readonly CodaPrincipale coda;
        public static readonly HttpClient Http = new();

        public Piattaforma(CodaPrincipale coda) { this.coda = coda; }

        public bool IsInvokeRequired => Thread.CurrentThread != coda.Principale;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => coda.Coda.Add((action, false));

        /// <summary>Each tick runs on the main queue; the next one is armed only after it ran.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback) =>
            Task.Delay(interval).ContinueWith(_ => coda.Coda.Add((() => { if (callback()) StartTimer(interval, callback); }, true)));

        public Ticker CreateTicker() => new Tick(coda);

        class Tick : Ticker
        {
            readonly CodaPrincipale coda;
            Timer timer;
            int inAttesa;
            public Tick(CodaPrincipale coda) { this.coda = coda; }
            protected override void EnableTimer() => timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref inAttesa, 1) == 0)
                    coda.Coda.Add((() => { inAttesa = 0; SendSignals(); }, true));
            }, null, 16, 16);
            protected override void DisableTimer() => timer?.Dispose();
        }

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        public string GetMD5Hash(string input) => GetHash(input);
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            new double[] { 14, 10, 12, 16, 20, 14, 20, 24, 16, 12 }[(int)size];
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => Console.WriteLine("[browser] " + uri);
        public void QuitApplication() => Telefono.AppChiusa = true;
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
    }

    public class RisorseDiSistema : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>ICloseApp of this host: the app is closed and the program ends.</summary>
    public class ChiusuraApp : Interfaces.ICloseApp
    {
        public void ChiudiApp()
        {
            Console.WriteLine("[app chiusa]");
            Telefono.AppChiusa = true;
        }
    }
}
