using System;
using System.Windows;
using System.Windows.Controls;

namespace PanasonicTVRemote
{
    // What the phone's build generates from SettingsPage.xaml.
    public partial class SettingsPage {
        internal TextBox tbTVIP;
        internal CheckBox cbVibration;

        public void InitializeComponent() {
            Application.LoadComponent(this, new Uri("/PanasonicTVRemote;component/SettingsPage.xaml", UriKind.Relative));
            tbTVIP = (TextBox)FindName("tbTVIP");
            cbVibration = (CheckBox)FindName("cbVibration");
        }
    }
}
