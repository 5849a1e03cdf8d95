// Stand-in for Acr.UserDialogs, which NuGet does not serve here: only the members the app calls.
// A loading dialog is counted while open (the host takes no input meanwhile); a toast is printed.
using System;

namespace Acr.UserDialogs
{
    public enum MaskType { }

    public class ToastConfig
    {
        public ToastConfig(string message) { Message = message; }
        public string Message { get; }
    }

    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        /// <summary>Loading dialogs open now.</summary>
        public int LoadingAperti;

        public IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            LoadingAperti++;
            Console.WriteLine("[attendere] " + title);
            return new Chiusura(() => LoadingAperti--);
        }

        public void Toast(string message) => Console.WriteLine("[toast] " + message);

        public void Toast(ToastConfig config) => Toast(config.Message);

        class Chiusura : IDisposable
        {
            Action chiudi;
            public Chiusura(Action chiudi) { this.chiudi = chiudi; }
            public void Dispose() { chiudi?.Invoke(); chiudi = null; }
        }
    }
}
