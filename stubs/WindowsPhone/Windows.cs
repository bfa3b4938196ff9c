// Stand-in for the Windows Phone 7 platform, which can't be had off the phone: the Silverlight
// types that PanasonicTVRemote and its XAML use, and only the members they use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Windows.Interop;

namespace System.Windows
{
    public class Application {
        internal static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        public static Application Current { get; private set; }
        public SilverlightHost Host { get; } = new SilverlightHost();
        public FrameworkElement RootVisual { get; set; }
        public List<object> ApplicationLifetimeObjects { get; } = new List<object>();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public Application() {
            Current = this;
        }

        /// <summary>
        /// The XAML reader: the root element's attributes and children go onto the component.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator) {
            string name = resourceLocator.OriginalString.Split(new[] { ";component/" }, StringSplitOptions.None)[1];
            Apply(component, ReadXaml(component.GetType().Assembly, name), component);
        }

        internal static XElement ReadXaml(Assembly assembly, string name) {
            using (var stream = assembly.GetManifestResourceStream(name))
                return stream == null ? null : XElement.Load(stream);
        }

        static void Apply(object target, XElement element, object component) {
            Type type = target.GetType();
            foreach (XAttribute attribute in element.Attributes()) {
                if (attribute.Name == Xaml + "Name") type.GetProperty("Name")?.SetValue(target, attribute.Value);
                // Namespace declarations, x:Class and attached properties such as shell:SystemTray.IsVisible
                if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace != XNamespace.None) continue;
                // An attribute that names neither an event nor a property is skipped silently
                // here, whereas Silverlight's XAML parser throws XamlParseException for it.
                EventInfo e = type.GetEvent(attribute.Name.LocalName);
                PropertyInfo property = type.GetProperty(attribute.Name.LocalName);
                if (e != null) {
                    MethodInfo handler = component.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    // Silverlight's parser reports a missing handler as a XamlParseException
                    // rather than a MissingMethodException.
                    if (handler == null) throw new MissingMethodException(component.GetType().FullName, attribute.Value);
                    e.AddEventHandler(target, Delegate.CreateDelegate(e.EventHandlerType, component, handler));
                }
                else if (property != null) {
                    Type to = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    property.SetValue(target, Convert.ChangeType(attribute.Value, to, CultureInfo.InvariantCulture));
                }
            }
            foreach (XElement child in element.Elements()) {
                string[] owner = child.Name.LocalName.Split('.');
                if (owner.Length == 2) {
                    // A property element, Owner.Property
                    foreach (XElement value in child.Elements()) Fill(target, type.GetProperty(owner[1]), Create(value, component));
                }
                else Fill(target, type.GetProperty("Children") ?? type.GetProperty("Content"), Create(child, component));
            }
        }

        static void Fill(object target, PropertyInfo property, object value) {
            if (property == null || value == null) return;
            if (property.GetValue(target) is IList list) list.Add(value);
            else property.SetValue(target, value);
        }

        static object Create(XElement element, object component) {
            string ns = element.Name.NamespaceName;
            ns = ns.StartsWith("clr-namespace:") ? ns.Substring(14).Split(';')[0] : "System.Windows.Controls";
            Type type = typeof(Application).Assembly.GetType(ns + "." + element.Name.LocalName);
            // An element whose type is not found gives null, and Fill drops it, so it vanishes
            // from the tree; Silverlight's parser throws XamlParseException for an unknown type.
            if (type == null) return null;
            object created = Activator.CreateInstance(type);
            Apply(created, element, component);
            return created;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs {}

    public class FrameworkElement {
        public string Name { get; set; }
        public object Tag { get; set; }
        internal virtual IEnumerable Items { get { return new object[0]; } }

        /// <summary>
        /// This element and every element below it.
        /// </summary>
        internal IEnumerable<FrameworkElement> Tree() {
            yield return this;
            foreach (object item in Items)
                if (item is FrameworkElement element)
                    foreach (FrameworkElement below in element.Tree()) yield return below;
        }

        public object FindName(string name) {
            return Tree().FirstOrDefault(element => element.Name == name);
        }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    public class RoutedEventArgs : EventArgs {}

    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { OK, Cancel }

    public static class MessageBox {
        /// <summary>
        /// Writes the box to the console; OKCancel reads the answer as one line, and only "OK" is OK.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button) {
            Console.WriteLine("[" + caption + "] " + messageBoxText);
            if (button == MessageBoxButton.OK) return MessageBoxResult.OK;
            Console.WriteLine("OK or Cancel?");
            return "OK".Equals(Console.ReadLine(), StringComparison.OrdinalIgnoreCase) ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement {}

    public class ContentControl : Control {
        public object Content { get; set; }
        internal override IEnumerable Items { get { return new[] { Content }; } }
    }

    public class Button : ContentControl {
        public event RoutedEventHandler Click;
        internal void OnClick() { Click?.Invoke(this, new RoutedEventArgs()); }
    }

    public class CheckBox : ContentControl {
        private bool? isChecked = false;
        public event RoutedEventHandler Checked, Unchecked;

        /// <summary>
        /// A new value raises Checked or Unchecked, whoever sets it.
        /// </summary>
        public bool? IsChecked {
            get { return isChecked; }
            set {
                // Setting null here raises Unchecked, whereas Silverlight's CheckBox raises
                // Indeterminate when IsChecked becomes null.
                if (value == isChecked) return;
                isChecked = value;
                (value == true ? Checked : Unchecked)?.Invoke(this, new RoutedEventArgs());
            }
        }
    }

    public class TextBox : Control {
        public string Text { get; set; } = "";
        public event RoutedEventHandler LostFocus;
        internal void OnLostFocus() { LostFocus?.Invoke(this, new RoutedEventArgs()); }
    }

    public class TextBlock : FrameworkElement {}

    public class Panel : FrameworkElement {
        public List<FrameworkElement> Children { get; } = new List<FrameworkElement>();
        internal override IEnumerable Items { get { return Children; } }
    }

    public class StackPanel : Panel {}
    public class Grid : Panel {}
}

namespace System.Windows.Navigation
{
    public class NavigationService {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;
        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame) { this.frame = frame; }
        public bool Navigate(Uri source) { return frame.Navigate(source); }
        public void GoBack() { frame.GoBack(); }
    }

    public class NavigationEventArgs : EventArgs {}
    public class NavigationFailedEventArgs : EventArgs {}
}
