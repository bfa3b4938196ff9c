using System;
using System.Windows;

namespace PanasonicTVRemote
{
    // What the phone's build generates from App.xaml.
    public partial class App {
        public void InitializeComponent() {
            Application.LoadComponent(this, new Uri("/PanasonicTVRemote;component/App.xaml", UriKind.Relative));
        }
    }
}
