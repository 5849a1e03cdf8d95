// Stand-in for Xamarin.Essentials' AppInfo and Browser: the served package throws
// NotImplementedInReferenceAssemblyException for both. AppInfo gives the running program's version;
// Browser prints the address it was asked to open.
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode { SystemPreferred }

    public static class AppInfo
    {
        static Version Versione => Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0, 0);
        public static string VersionString => Versione.ToString(3);
        public static string BuildString => Versione.Revision.ToString();
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Console.WriteLine("[browser] " + uri);
            return Task.CompletedTask;
        }
    }
}
