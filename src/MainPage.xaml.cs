/*
 * Turns button taps into remote-control key presses sent to the TV as SOAP requests over HTTP, and
 * handles the app bar actions for power, settings, about, buying and rating. Each button's Tag
 * names the key. sendCommand wraps that key in an envelope and posts it through one shared
 * WebClient whose headers are set once in the constructor. The sending flag and the system tray
 * progress indicator are raised before each post. They are lowered only by the completion handler
 * or by a failure thrown by the call itself, so only one request is in flight at a time. Settings
 * supplies the TV address and the vibration preference.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Devices;
using Microsoft.Phone.Shell;
using System.Reflection;
using Microsoft.Phone.Tasks;

namespace PanasonicTVRemote
{
    public partial class MainPage : PhoneApplicationPage
    {
        private readonly object locker = new object();
        private ProgressIndicator indicator;
        private WebClient wc;
        /// <summary>
        /// True while a request is in flight; taps that arrive meanwhile are dropped, not queued.
        /// </summary>
        private bool sending = false;

        // Constructor
        public MainPage()
        {
            InitializeComponent();
            if (!App.IsTrial) {
                // Non-trial users lose the fourth menu item; the index relies on the menu order
                // declared in XAML.
                ApplicationBar.MenuItems.RemoveAt(3);
            }
            
            wc = new WebClient();
            // These headers stay on the shared WebClient and go out with every upload.
            wc.Headers["Content-Type"] = "text/xml; charset=utf-8";
	        wc.Headers["SOAPAction"] = "\"urn:panasonic-com:service:p00NetworkControl:1#X_SendKey\"";
            wc.UploadStringCompleted += wc_UploadStringCompleted;

            indicator = new ProgressIndicator();
            indicator.IsVisible = false;
            indicator.IsIndeterminate = true;
            SystemTray.SetProgressIndicator(this, indicator);
        }

        void Button_Click(object sender, RoutedEventArgs e) {
            sendCommand((string)(sender as Control).Tag);
        }

        void sendCommand(string cmd) {
            if (sending) return;
            lock (locker) {
                indicator.IsVisible = sending = true;
                // The key is wrapped as NRC_<cmd>-ONOFF, so the POWER command sent by
                // turnOffTV_Click becomes NRC_POWER-ONOFF.
                string data = @"<?xml version='1.0' encoding='utf-8'?><s:Envelope xmlns:s='http://schemas.xmlsoap.org/soap/envelope/' s:encodingStyle='http://schemas.xmlsoap.org/soap/encoding/'><s:Body><u:X_SendKey xmlns:u='urn:panasonic-com:service:p00NetworkControl:1'><X_KeyEvent>NRC_" + cmd + "-ONOFF</X_KeyEvent></u:X_SendKey></s:Body></s:Envelope>";

                // A missing vibration entry counts as on, the same default the settings page
                // shows.
                object vibration = Settings.Storage["vibration"];
                if (vibration == null || Settings.ToBool(vibration))
                    VibrateController.Default.Start(TimeSpan.FromMilliseconds(30));

                try {
                    // Errors thrown by this call itself land in the catch below, which resets the
                    // flag; network errors arrive later in wc_UploadStringCompleted. cmd travels
                    // as the user state token.
                    wc.UploadStringAsync(new Uri("http://" + Settings.Storage["tvIP"] + ":55000/nrc/control_0"), "POST", data, cmd);   
                }
                catch (Exception) {
                    MessageBox.Show("Could not send command to TV. Check settings!", "ERROR", MessageBoxButton.OK);            
                    indicator.IsVisible = sending = false;
                }
            }
        }

        void wc_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e) {
            // next command will only be allowed after either error or successful response
            try {
                // Reading Result rethrows any error from the asynchronous upload, so a failed
                // request reaches the message box.
                _ = e.Result;
            }
            catch (Exception) {
                MessageBox.Show("Could not send command to TV. Check settings!", "ERROR", MessageBoxButton.OK);            
            }
            finally {
                // Runs on success and failure alike, so the next tap can send again.
                indicator.IsVisible = sending = false;
            }
        }

        // app bar handlers
        void turnOffTV_Click(object sender, EventArgs e) {
            sendCommand("POWER");
        }

        void settings_Click(object sender, EventArgs e) {
            NavigationService.Navigate(new Uri("/SettingsPage.xaml", UriKind.Relative));
        }

        void about_Click(object sender, EventArgs e) {
            AssemblyName assemblyName = new AssemblyName(Assembly.GetExecutingAssembly().FullName);
            String version = assemblyName.Version.Major + "." + assemblyName.Version.Minor;
            string aboutMsg = "Panasonic TV Remote v" + version + "\n\nThis app shoud work with most Panasonic TVs which support Network remote control. However, since this is not an official Panasonic application I cannot promise full compatibility.\nAll trademarks and copyrights are property of their respective owners.\n\n" + (App.IsTrial ? "This app is free and fully functional. You can continue using it as much as you want. If you like it, please buy it! " : "Thank you for purchasing this application!") + "\n\nCreated by Jordan Sample (jordan.sample@mail.example)\n\n";
            MessageBox.Show(aboutMsg, "About", MessageBoxButton.OK);
        }

        void buy_Click(object sender, EventArgs e) {
            MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
            marketplaceDetailTask.Show();
        }

        void rate_Click(object sender, EventArgs e) {
            MarketplaceReviewTask marketplaceRateTask = new MarketplaceReviewTask();
            marketplaceRateTask.Show();
        }
    }
}
