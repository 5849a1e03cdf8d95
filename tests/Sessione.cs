using Acr.UserDialogs;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using PriroRel.Host;
using PriroRel.Models;
using Rg.Plugins.Popup.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PriroRel.Tests
{
    /// <summary>The API stand-in, started once in-process on a free loopback port.</summary>
    public static class Server
    {
        static readonly WebApplication app = Avvia();
        public static Archivio Archivio => app.Services.GetRequiredService<Archivio>();
        public static string Indirizzo => app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First() + "/";

        static WebApplication Avvia()
        {
            var a = ServerApi.Crea(new[] { "--urls", "http://127.0.0.1:0" });
            a.StartAsync().Wait();
            return a;
        }
    }

    /// <summary>A fresh start of the app on the host, its commands and what the screen printed.</summary>
    public class Sessione
    {
        readonly StringWriter uscita = new();
        readonly Telefono telefono;

        public Sessione(string indirizzo = null)
        {
            Console.SetOut(uscita);
            VG.RootPageMasterViewModelGlobal = null;
            VG.MyPagamentoVerbaleViewModelGlobal = null;
            PopupNavigation.Instance.PopupStack.Clear();
            UserDialogs.Instance.LoadingAperti = 0;
            Server.Archivio.AccettaPagamenti = false;
            telefono = new Telefono(indirizzo ?? Server.Indirizzo);
        }

        int letto;

        /// <summary>Runs the commands and returns what was printed since the last call.</summary>
        public string Esegui(params string[] comandi)
        {
            foreach (var c in comandi)
                telefono.Esegui(c);
            var testo = uscita.ToString().Substring(letto);
            letto += testo.Length;
            return testo;
        }

        static int utenti;

        /// <summary>Registers a new user through the Registrazione page and signs them in.</summary>
        public string Accedi(string password = "password1")
        {
            string email = $"utente{++utenti}@example.com";
            Esegui("menu 1", "type entryCognome Rossi", "type entryNome Mario", "type entryEmail " + email,
                "type entryCellulare 3331234567", "type entryPsw " + password, "type entryRipetiPsw " + password, "tap Registrati", "yes",
                "type email " + email, "type password " + password, "tap Accedi");
            return email;
        }
    }
}
