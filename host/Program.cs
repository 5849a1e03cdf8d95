// Starts the app on this host and reads one command a line from standard input.
using PriroRel.Host;

var telefono = new Telefono(Environment.GetEnvironmentVariable("PRIROREL_API") ?? "http://127.0.0.1:5080/");
Console.WriteLine("comandi: " + Telefono.Comandi);
string riga;
while (!Telefono.AppChiusa && (riga = Console.ReadLine()) != null)
    telefono.Esegui(riga);
