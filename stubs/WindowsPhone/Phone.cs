// Stand-in for the Windows Phone 7 platform, which can't be had off the phone: the phone's own
// types that PanasonicTVRemote and its XAML use, and only the members they use.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : FrameworkElement {
        internal readonly Stack<PhoneApplicationPage> BackStack = new Stack<PhoneApplicationPage>();
        internal PhoneApplicationPage Page { get; private set; }
        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        /// <summary>
        /// Opens the page whose XAML resource the Uri names, built by the constructor of its x:Class.
        /// </summary>
        public bool Navigate(Uri source) {
            // Here the page is built and Navigated is raised before Navigate returns; on the
            // phone, Navigate only starts the navigation, and the page and Navigated come later.
            Assembly app = Application.Current.GetType().Assembly;
            XElement xaml = Application.ReadXaml(app, source.OriginalString.TrimStart('/'));
            if (xaml == null) {
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs());
                return false;
            }
            var page = (PhoneApplicationPage)Activator.CreateInstance(app.GetType(xaml.Attribute(Application.Xaml + "Class").Value));
            page.NavigationService = new NavigationService(this);
            if (Page != null) BackStack.Push(Page);
            Show(page);
            return true;
        }

        public void GoBack() {
            Show(BackStack.Pop());
        }

        void Show(PhoneApplicationPage page) {
            Page = page;
            Console.WriteLine("== " + page.GetType().Name);
            foreach (FrameworkElement element in page.Tree()) {
                if (element is CheckBox box) Console.WriteLine((box.IsChecked == true ? "[x] " : "[ ] ") + box.Content);
                else if (element is Button button) Console.WriteLine("[" + button.Content + "]");
                else if (element is TextBox text) Console.WriteLine(text.Name + "=" + text.Text);
            }
            if (page.ApplicationBar != null)
                foreach (ApplicationBarMenuItem item in page.ApplicationBar.MenuItems) Console.WriteLine("menu: " + item.Text);
            Navigated?.Invoke(this, new NavigationEventArgs());
        }
    }

    public class PhoneApplicationPage : ContentControl {
        internal ProgressIndicator ProgressIndicator;
        public ApplicationBar ApplicationBar { get; set; }
        public NavigationService NavigationService { get; internal set; }
    }
}

namespace Microsoft.Phone.Shell
{
    public class ApplicationBar {
        public List<ApplicationBarMenuItem> MenuItems { get; } = new List<ApplicationBarMenuItem>();
    }

    public class ApplicationBarMenuItem {
        public string Text { get; set; }
        public event EventHandler Click;
        internal void OnClick() { Click?.Invoke(this, EventArgs.Empty); }
    }

    public class ProgressIndicator {
        public bool IsVisible { get; set; }
        public bool IsIndeterminate { get; set; }
    }

    public static class SystemTray {
        public static void SetProgressIndicator(Controls.PhoneApplicationPage element, ProgressIndicator value) { element.ProgressIndicator = value; }
        public static ProgressIndicator GetProgressIndicator(Controls.PhoneApplicationPage element) { return element.ProgressIndicator; }
    }

    public enum IdleDetectionMode { Enabled, Disabled }

    public class PhoneApplicationService {
        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        public PhoneApplicationService() {
            Current = this;
        }

        internal void Launch() { Launching?.Invoke(this, new LaunchingEventArgs()); }
        internal void Close() { Closing?.Invoke(this, new ClosingEventArgs()); }

        /// <summary>
        /// The app is left for another page of the phone's, and returned to.
        /// </summary>
        internal void Leave(string to) {
            // Deactivated and Activated are raised back to back before the task's Show returns. On
            // the phone, Show returns and the app is deactivated; Activated comes only if the
            // person returns, possibly after the app was tombstoned.
            Console.WriteLine(to);
            Deactivated?.Invoke(this, new DeactivatedEventArgs());
            Activated?.Invoke(this, new ActivatedEventArgs());
        }
    }

    public class LaunchingEventArgs : EventArgs {}
    public class ActivatedEventArgs : EventArgs {}
    public class DeactivatedEventArgs : EventArgs {}
    public class ClosingEventArgs : EventArgs {}
}

namespace Microsoft.Phone.Tasks
{
    public class MarketplaceDetailTask {
        public void Show() { PhoneApplicationService.Current.Leave("(marketplace: the app's details page opens)"); }
    }

    public class MarketplaceReviewTask {
        public void Show() { PhoneApplicationService.Current.Leave("(marketplace: the app's review page opens)"); }
    }
}

namespace Microsoft.Phone.Marketplace
{
    public class LicenseInformation {
        // The marketplace answers unpaid; only the tests may switch this.
        internal static bool Bought;

        public bool IsTrial() { return !Bought; }
    }
}

namespace Microsoft.Devices
{
    public class VibrateController {
        public static VibrateController Default { get; } = new VibrateController();
        /// <summary>
        /// Only writes a line and takes any duration, whereas the phone's VibrateController throws
        /// for a negative duration or one over five seconds.
        /// </summary>
        public void Start(TimeSpan duration) { Console.WriteLine("(vibrates " + duration.TotalMilliseconds + " ms)"); }
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// Read on first use from a file in the app's isolated storage and written back there by Save.
    /// </summary>
    public class IsolatedStorageSettings {
        const string FileName = "__ApplicationSettings";
        static IsolatedStorageSettings applicationSettings;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        public static IsolatedStorageSettings ApplicationSettings {
            get { return applicationSettings ?? (applicationSettings = new IsolatedStorageSettings()); }
        }

        IsolatedStorageSettings() {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                if (store.FileExists(FileName))
                    using (Stream stream = store.OpenFile(FileName, FileMode.Open)) values = (Dictionary<string, object>)serializer.ReadObject(stream);
        }

        public bool TryGetValue<T>(string key, out T value) {
            bool found = values.TryGetValue(key, out object stored);
            value = found ? (T)stored : default(T);
            return found;
        }

        public void Add(string key, object value) { values.Add(key, value); }
        public bool Remove(string key) { return values.Remove(key); }

        public void Save() {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (Stream stream = store.OpenFile(FileName, FileMode.Create)) serializer.WriteObject(stream, values);
        }
    }
}
