/*
 * Shows and edits the TV address and the vibration option held in Settings, loading both when the
 * page is built.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace PanasonicTVRemote
{
    public partial class SettingsPage : PhoneApplicationPage
    {
        public SettingsPage()
        {
            InitializeComponent();
            tbTVIP.Text = Settings.NonNullString(Settings.Storage["tvIP"]);
            // Vibration shows as checked when nothing has been stored yet.
            cbVibration.IsChecked = Settings.Storage["vibration"] == null || Settings.ToBool(Settings.Storage["vibration"]);
        }

        void btnSave_Click(object sender, RoutedEventArgs e) {
            NavigationService.GoBack();
        }

        void saveSettings(object sender, RoutedEventArgs e) {
            Settings.Storage["tvIP"] = tbTVIP.Text;
            // IsChecked is a nullable bool, so a null state is stored as null and later read as
            // vibration on.
            Settings.Storage["vibration"] = cbVibration.IsChecked;
        }
    }
}
