// Stand-in for the phone itself, part of the Windows Phone stand-in: it launches an app and turns a
// person's taps, typing and Back key into what the phone raises. example/ and the tests use it.
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace WindowsPhone
{
    public static class PhoneHost {
        static PhoneApplicationFrame frame;
        static TextBox focused;

        public static PhoneApplicationPage Page { get { return frame.Page; } }

        public static void Launch(PhoneApplicationFrame rootFrame) {
            frame = rootFrame;
            focused = null;
            PhoneApplicationService.Current.Launch();
            frame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Taps the current page's Button or CheckBox whose Content, or menu item whose Text, is the label.
        /// </summary>
        public static void Tap(string label) {
            Blur();
            foreach (FrameworkElement element in Page.Tree()) {
                if (element is CheckBox box && label.Equals(box.Content)) { box.IsChecked = box.IsChecked != true; return; }
                if (element is Button button && label.Equals(button.Content)) { button.OnClick(); return; }
            }
            ApplicationBarMenuItem item = Page.ApplicationBar?.MenuItems.Find(menuItem => menuItem.Text == label);
            if (item != null) item.OnClick();
            else Console.WriteLine("(nothing to tap: " + label + ")");
        }

        /// <summary>
        /// Types into the named TextBox, which takes the focus.
        /// </summary>
        public static void Type(string name, string text) {
            Blur();
            focused = Page.FindName(name) as TextBox;
            if (focused != null) focused.Text = text;
            else Console.WriteLine("(no text box: " + name + ")");
        }

        /// <summary>
        /// Goes back a page; with no page behind, the app is closed and this answers false.
        /// </summary>
        public static bool Back() {
            Blur();
            if (frame.BackStack.Count > 0) {
                frame.GoBack();
                return true;
            }
            PhoneApplicationService.Current.Close();
            return false;
        }

        // The focus moves on: the text box that had it loses it.
        static void Blur() {
            TextBox box = focused;
            focused = null;
            box?.OnLostFocus();
        }
    }
}
