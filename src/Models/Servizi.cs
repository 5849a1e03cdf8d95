/*
 * Calls the server's JSON API. Each call builds a request to VG.basicUrl plus a path, serializes
 * any body with Newtonsoft, and has Chiama deserialize the reply into the expected type. Invia
 * does the sending and turns any non-success status into an Exception whose message is the reply
 * body, so callers see the server's own error text. Several calls read or write shared VG state:
 * the configuration, the current booking and the fine being paid.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace PriroRel.Models
{
    /// <summary>
    /// Chiamate all'API dell'azienda (VG.basicUrl). Una risposta non riuscita porta nel corpo il
    /// messaggio d'errore, che viene rilanciato come eccezione.
    /// </summary>
    public class Servizi : IDisposable
    {
        /// <summary>
        /// One client is reused for every call until Dispose.
        /// </summary>
        readonly HttpClient client = new HttpClient();

        public async Task GetConfigurazione()
        {
            // The result is stored in VG.configurazione rather than returned.
            VG.configurazione = await Chiama<MyConfigurazione>(HttpMethod.Get, "configurazione");
        }

        public Task<MyUser> Login(string email, string pwd)
        {
            // Only the email and password are sent; the other fields keep their defaults.
            return Chiama<MyUser>(HttpMethod.Post, "utenti/login", new MyUser { Email = email, Pwd = pwd });
        }

        public Task<int> Registrazione(MyUser utente)
        {
            return Chiama<int>(HttpMethod.Post, "utenti", utente);
        }

        public Task RecuperaPassword(MyUser utente)
        {
            // The reply is parsed as object and discarded; only success or failure counts.
            return Chiama<object>(HttpMethod.Post, "utenti/recuperapassword", utente);
        }

        public Task<List<MyTitolo>> GetTitoli()
        {
            return Chiama<List<MyTitolo>>(HttpMethod.Get, "titoli");
        }

        public async Task MemorizzaDatiPrenotazione()
        {
            // The reply's values are written onto VG.datiPrenotazione itself rather than a new
            // object, so everything holding it sees the server-filled fields.
            JsonConvert.PopulateObject(await Invia(HttpMethod.Post, "prenotazioni", VG.datiPrenotazione), VG.datiPrenotazione);
        }

        public Task<MyDatiPrenotazione> ritornaDettagliPrenotazione()
        {
            // GuidWeb is escaped for the path; a null GuidWeb makes EscapeDataString throw
            // ArgumentNullException.
            return Chiama<MyDatiPrenotazione>(HttpMethod.Get, "prenotazioni/" + Uri.EscapeDataString(VG.datiPrenotazione.GuidWeb));
        }

        public Task<List<MyDatiPrenotazione>> GetStoricoPrenotazioni()
        {
            return Chiama<List<MyDatiPrenotazione>>(HttpMethod.Get, "utenti/" + VG.prenotato.Id + "/prenotazioni");
        }

        public Task<bool> CheckVerbaleGiaPagato()
        {
            return Chiama<bool>(HttpMethod.Post, "verbali/pagato", VG.MyPagamentoVerbaleViewModelGlobal.MyDatiVerbale);
        }

        public Task MemorizzaDatiVerbale()
        {
            return Chiama<object>(HttpMethod.Post, "verbali", VG.MyPagamentoVerbaleViewModelGlobal.MyDatiVerbale);
        }

        async Task<T> Chiama<T>(HttpMethod metodo, string percorso, object corpo = null)
        {
            return JsonConvert.DeserializeObject<T>(await Invia(metodo, percorso, corpo));
        }

        async Task<string> Invia(HttpMethod metodo, string percorso, object corpo)
        {
            var richiesta = new HttpRequestMessage(metodo, VG.basicUrl + percorso);
            if (corpo != null)
                richiesta.Content = new StringContent(JsonConvert.SerializeObject(corpo), Encoding.UTF8, "application/json");
            using (var risposta = await client.SendAsync(richiesta))
            {
                // The body is read before the status check so it can become the exception message.
                string testo = await risposta.Content.ReadAsStringAsync();
                if (!risposta.IsSuccessStatusCode)
                    throw new Exception(testo);
                return testo;
            }
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
