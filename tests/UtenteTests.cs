/*
 * These tests cover registration, sign-in, logout and password recovery, driven through Sessione.
 * The server prints mails as [mail] lines, which the tests read back, and yes dismisses each alert
 * before the next step.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace PriroRel.Tests
{
    public class UtenteTests
    {
        [Fact]
        public void Registrazione_RegistraERitornaAlLogin()
        {
            var s = new Sessione();
            // The address is fresh, so the server accepts it and prints the welcome mail.
            var uscita = s.Esegui("menu 1", "type entryCognome Verdi", "type entryNome Luca", "type entryEmail luca@example.com",
                "type entryCellulare 3330000000", "type entryPsw password9", "type entryRipetiPsw password9", "tap Registrati");
            Assert.Contains("[avviso] INFO: Registrazione effettuata con successo.", uscita);
            Assert.Contains("[mail] A luca@example.com", uscita);
            // Confirming the success alert returns to the login page.
            Assert.Contains("== Benvenuto", s.Esegui("yes", "screen"));
        }

        [Fact]
        public void Registrazione_ControlliDelModuloEdEmailGiaRegistrata()
        {
            var s = new Sessione();
            string email = s.Accedi();
            // Logout needs a confirmation before the guest menu offers Registrati again.
            s.Esegui("tap StackOperazioneLogout", "yes", "menu 1");
            // The checks run in a fixed order: missing fields, email format, matching passwords,
            // and a length of at least eight characters. The server's duplicate check comes only
            // after these, so each step below fixes just the field that failed.
            Assert.Contains("[toast] I campi sono obbligatori.", s.Esegui("type entryCognome Rossi", "tap Registrati"));
            s.Esegui("type entryNome Mario", "type entryEmail mario@example", "type entryCellulare 333", "type entryPsw password1", "type entryRipetiPsw password2");
            Assert.Contains("[toast] Campo email non valido.", s.Esegui("tap Registrati"));
            Assert.Contains("[toast] Le password non coincidono.", s.Esegui("type entryEmail " + email, "tap Registrati"));
            Assert.Contains("[toast] La password deve essere lunga almeno otto caratteri.", s.Esegui("type entryPsw corta", "type entryRipetiPsw corta", "tap Registrati"));
            // The email from Accedi is already registered, so the server rejects it and the app
            // shows this alert.
            Assert.Contains("[avviso] Attenzione!: L'utente risulta essere già registrato.", s.Esegui("type entryPsw password1", "type entryRipetiPsw password1", "tap Registrati"));
        }

        [Fact]
        public void Login_EntraELogoutRitornaAlMenuOspite()
        {
            var s = new Sessione();
            s.Accedi();
            var schermo = s.Esegui("screen", "menu");
            // Carriage returns are removed so the greeting matches whichever line ending the host
            // prints.
            Assert.Contains("Salve,\nMario Rossi", schermo.Replace("\r", ""));
            Assert.Contains("1: Prenota", schermo);
            Assert.Contains("[avviso] LOGOUT", s.Esegui("tap StackOperazioneLogout"));
            schermo = s.Esegui("yes", "screen", "menu");
            Assert.Contains("[entry email]", schermo);
            Assert.Contains("1: Registrati", schermo);
        }

        [Fact]
        public void Login_ControlliECredenzialiErrate()
        {
            var s = new Sessione();
            string email = s.Accedi();
            s.Esegui("tap StackOperazioneLogout", "yes");
            // A blank email counts as missing.
            Assert.Contains("Email e password sono campi obbligatori!!", s.Esegui("type email  ", "tap Accedi"));
            Assert.Contains("non risulta essere un indirizzo mail valido", s.Esegui("yes", "type email mario", "type password x", "tap Accedi"));
            // The server's refusal text for wrong credentials appears unchanged in the alert.
            Assert.Contains("[avviso] ATTENZIONE: Email o password non validi.", s.Esegui("yes", "type email " + email, "type password sbagliata", "tap Accedi"));
            // Confirming the alert leaves the user on the login page without signing in.
            Assert.DoesNotContain("Salve,", s.Esegui("yes", "screen"));
        }

        [Fact]
        public void RecuperaPassword_MandaUnaNuovaPasswordCheVale()
        {
            var s = new Sessione();
            string email = s.Accedi();
            s.Esegui("tap StackOperazioneLogout", "yes", "menu 2");
            Assert.Contains("[toast] Campo obbligatorio.", s.Esegui("tap Recupera"));
            Assert.Contains("[toast] Email non valida.", s.Esegui("type entryEmailUtente mario", "tap Recupera"));
            Assert.Contains("[avviso] Attenzione!: Nessun utente registrato con questa email.", s.Esegui("type entryEmailUtente nessuno@example.com", "tap Recupera"));
            var mail = s.Esegui("yes", "menu 2", "type entryEmailUtente " + email, "tap Recupera");
            // The new password is taken from the printed mail; the server replaced the stored
            // password, so signing in with the new one works.
            string nuova = Regex.Match(mail, "la nuova password è (\\S+)").Groups[1].Value;
            Assert.Contains("Mario Rossi", s.Esegui("menu 0", "type email " + email, "type password " + nuova, "tap Accedi", "screen"));
        }
    }
}
