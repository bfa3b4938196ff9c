using System;
using System.Threading;
using Microsoft.Phone.Shell;
using PanasonicTVRemote;
using WindowsPhone;

namespace Example
{
    /// <summary>
    /// Does the phone's part at a terminal: launches the app, then each line typed is a tap on that
    /// label, name=text types into a text box, and back presses Back. End of input closes the app.
    /// </summary>
    public class Program {
        public static void Main() {
            PhoneHost.Launch(new App().RootFrame);
            while (true) {
                string line = Console.ReadLine();
                int equals = line == null ? -1 : line.IndexOf('=');
                if (line == null || line == "back") {
                    if (!PhoneHost.Back()) return;
                }
                else if (equals > 0) PhoneHost.Type(line.Substring(0, equals), line.Substring(equals + 1));
                else {
                    PhoneHost.Tap(line);
                    // As a person waits for the spinner
                    while (SystemTray.GetProgressIndicator(PhoneHost.Page)?.IsVisible == true) Thread.Sleep(10);
                }
            }
        }
    }
}
