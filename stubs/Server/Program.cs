// Stand-in for the bus company's HTTP API (VG.basicUrl), which cannot be had here. Configuration and
// titles come from dati.json beside it; users, bookings and fines live in memory. Mails a real server
// would send are printed. Its payment pages stand in for billing: they never take money and redirect
// to .../PagamentoKO, unless a test's own in-process call sets Archivio.AccettaPagamenti.
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

ServerApi.Crea(args).Run();

public class Archivio
{
    public JsonObject Dati = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "dati.json"))).AsObject();
    public List<JsonObject> Utenti = new();
    public Dictionary<string, JsonObject> Prenotazioni = new();
    public Dictionary<string, JsonObject> Verbali = new();
    public HashSet<string> VerbaliPagati = new();
    public int Progressivo;
    /// <summary>Billing stand-in: false (unpaid) unless a test sets it in-process.</summary>
    public bool AccettaPagamenti { get; set; }
}

public static class ServerApi
{
    public static WebApplication Crea(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (builder.Configuration["urls"] == null)
            builder.WebHost.UseUrls("http://127.0.0.1:5080");
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
        builder.Services.AddSingleton<Archivio>();
        var app = builder.Build();
        var a = app.Services.GetRequiredService<Archivio>();

        app.MapGet("configurazione", (HttpRequest req) =>
        {
            var conf = a.Dati["configurazione"].DeepClone();
            string basePath = $"{req.Scheme}://{req.Host}{req.PathBase}/";
            conf["urlPaginaPagamentoBiglietti"] = basePath + "pagamento/biglietti";
            conf["urlPaginaPagamentoVerbali"] = basePath + "pagamento/verbali";
            return conf;
        });

        app.MapPost("utenti/login", (JsonObject u) =>
        {
            var trovato = a.Utenti.FirstOrDefault(x => StessaEmail(x, u) && (string)x["Pwd"] == (string)u["Pwd"]);
            if (trovato == null)
                return Results.Text("Email o password non validi.", statusCode: 401);
            var risposta = trovato.DeepClone().AsObject();
            risposta.Remove("Pwd");
            return Results.Json(risposta);
        });

        app.MapPost("utenti", (JsonObject u) =>
        {
            lock (a)
            {
                if (a.Utenti.Any(x => StessaEmail(x, u)))
                    return Results.Text($"Duplicate entry '{u["Email"]}' for key 'Email'", statusCode: 409);
                u["Id"] = a.Utenti.Count + 1;
                a.Utenti.Add(u);
            }
            Console.WriteLine($"[mail] A {u["Email"]}: benvenuto {u["Nome"]} {u["Cognome"]}, la registrazione è completa.");
            return Results.Json((int)u["Id"]);
        });

        app.MapPost("utenti/recuperapassword", (JsonObject u) =>
        {
            var trovato = a.Utenti.FirstOrDefault(x => StessaEmail(x, u));
            if (trovato == null)
                return Results.Text("Nessun utente registrato con questa email.", statusCode: 404);
            trovato["Pwd"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(5)).ToLowerInvariant();
            Console.WriteLine($"[mail] A {trovato["Email"]}: la nuova password è {trovato["Pwd"]}");
            return Results.Ok();
        });

        app.MapGet("titoli", () => a.Dati["titoli"]);

        app.MapPost("prenotazioni", (JsonObject p) =>
        {
            var titolo = a.Dati["titoli"].AsArray().FirstOrDefault(t => (int)t["Id"] == (int?)p["Titolo"]?["Id"]);
            if (titolo == null)
                return Results.Text("Titolo di viaggio non valido.", statusCode: 400);
            if (!a.Utenti.Any(x => (int)x["Id"] == (int?)p["Prenotato"]?["Id"]))
                return Results.Text("Utente non valido.", statusCode: 400);
            var ora = DateTime.Now;
            p["Titolo"] = titolo.DeepClone();
            p["DataPrenotazione"] = ora;
            p["GuidWeb"] = Guid.NewGuid().ToString();
            p["idCriptato"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            p["FlgPagata"] = false;
            p["Serie"] = null;
            p["N_Progressivo"] = null;
            if ((string)titolo["FlgTitolo"] == "A")
            {
                // Un abbonamento vale per tutto il mese scelto
                var inizio = p["DataInizioVal"].GetValue<DateTime>();
                inizio = new DateTime(inizio.Year, inizio.Month, 1);
                var fine = inizio.AddMonths(1).AddDays(-1);
                p["DataInizioVal"] = inizio;
                p["DataFineVal"] = fine;
                p["OraPartenza"] = inizio;
                p["OraArrivo"] = fine.AddDays(1).AddSeconds(-1);
            }
            else
            {
                // Un biglietto vale da adesso per i suoi minuti
                var arrivo = ora.AddMinutes((int)titolo["Minuti"]);
                p["DataInizioVal"] = ora.Date;
                p["DataFineVal"] = arrivo.Date;
                p["OraPartenza"] = ora;
                p["OraArrivo"] = arrivo;
            }
            lock (a) a.Prenotazioni[(string)p["GuidWeb"]] = p;
            return Results.Json(p);
        });

        app.MapGet("prenotazioni/{guid}", (string guid) =>
            a.Prenotazioni.TryGetValue(guid, out var p) ? Results.Json(p) : Results.Text("Prenotazione non trovata.", statusCode: 404));

        app.MapGet("utenti/{id:int}/prenotazioni", (int id) =>
            a.Prenotazioni.Values.Where(p => (int)p["Prenotato"]["Id"] == id && (bool)p["FlgPagata"])
                .OrderByDescending(p => p["DataPrenotazione"].GetValue<DateTime>()).ToList());

        app.MapPost("verbali/pagato", (JsonObject v) => a.VerbaliPagati.Contains(NumeroVerbale(v)));

        app.MapPost("verbali", (JsonObject v) =>
        {
            if (string.IsNullOrWhiteSpace(NumeroVerbale(v)))
                return Results.Text("Numero accertamento mancante.", statusCode: 400);
            lock (a) a.Verbali[NumeroVerbale(v)] = v;
            return Results.Ok();
        });

        app.MapGet("pagamento/biglietti", (string DatiPrenotazione) =>
        {
            var guid = (string)JsonNode.Parse(DatiPrenotazione)["GuidWeb"] ?? "";
            if (!a.Prenotazioni.TryGetValue(guid, out var p))
                return Results.Text("Prenotazione non trovata.", statusCode: 404);
            if (!a.AccettaPagamenti)
                return Results.Redirect("PagamentoKO");
            lock (a)
            {
                p["FlgPagata"] = true;
                p["Serie"] = "W";
                p["N_Progressivo"] = ++a.Progressivo;
            }
            return Results.Redirect("PagamentoOK");
        });

        app.MapGet("pagamento/verbali", (string DatiVerbale) =>
        {
            var numero = NumeroVerbale(JsonNode.Parse(DatiVerbale).AsObject());
            if (!a.Verbali.ContainsKey(numero ?? ""))
                return Results.Text("Accertamento non trovato.", statusCode: 404);
            if (!a.AccettaPagamenti)
                return Results.Redirect("PagamentoKO");
            lock (a) a.VerbaliPagati.Add(numero);
            Console.WriteLine($"[mail] A {a.Verbali[numero]["EmailInvioRicevuta"]}: ricevuta del pagamento dell'accertamento {numero}.");
            return Results.Redirect("PagamentoOK");
        });

        app.MapGet("pagamento/PagamentoOK", () => Results.Text("Pagamento riuscito."));
        app.MapGet("pagamento/PagamentoKO", () => Results.Text("Pagamento non riuscito: nessun addebito."));
        return app;
    }

    static bool StessaEmail(JsonObject a, JsonObject b) =>
        string.Equals(((string)a["Email"])?.Trim(), ((string)b["Email"])?.Trim(), StringComparison.OrdinalIgnoreCase);

    static string NumeroVerbale(JsonObject v) => ((string)v["NumeroVerbale"])?.Trim();
}
