using System;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using TaldaDor.SecureOutlook;

namespace OutlookHost
{
    /// <summary>
    /// Plays the host's part: points the add-in at the service, creates the host stand-in with the given mail
    /// accounts, loads the add-in and runs the explorer until it is closed.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: OutlookHost <service address> <mail account> [<mail account> ...]");
                return 1;
            }

            // the WebBrowser control of the encrypted reader draws through the engine stand-in (stubs/WebBrowser)
            Environment.SetEnvironmentVariable("MONO_BROWSER_ENGINE", "webkit");
            RegistryHelper.WriteTaldaDorKey("Url", args[0]);

            ApplicationClass host = new ApplicationClass(args.Skip(1).ToArray());
            host.LoadAddIn(typeof(ThisAddIn));
            host.Explorer.Shown += (s, e) => Console.WriteLine("Explorer open, add-in loaded ({0})", string.Join(", ", args.Skip(1)));
            host.Run();
            return 0;
        }
    }
}
