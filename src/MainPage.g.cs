using System;
using System.Windows;

namespace PanasonicTVRemote
{
    // What the phone's build generates from MainPage.xaml.
    public partial class MainPage {
        public void InitializeComponent() {
            Application.LoadComponent(this, new Uri("/PanasonicTVRemote;component/MainPage.xaml", UriKind.Relative));
        }
    }
}
