// Stand-in of the Silverlight runtime: the application object, and a plain reader of the XAML that
// builds a component's tree from this stand-in's types.
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;

namespace System.Windows
{
    public class StartupEventArgs : EventArgs { }
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class Application
    {
        static readonly XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";

        public Application()
        {
            Threading.Dispatcher.Current = new Threading.Dispatcher();
        }

        public UIElement RootVisual { get; set; }
        public event StartupEventHandler Startup;

        /// <summary>
        /// The host's start of the application.
        /// </summary>
        public void RaiseStartup() => Startup?.Invoke(this, new StartupEventArgs());

        /// <summary>
        /// Reads "/Assembly;component/Path.xaml" from the assembly's resource named Path.xaml into
        /// the component: x:Name goes into its name scope, Click connects to its handler by name.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            // Only the "/Assembly;component/Path" form is split here, into an assembly name and a
            // resource name.
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(";component/");
            using var stream = Assembly.Load(parts[0]).GetManifestResourceStream(parts[1]);
            Fill(component, XElement.Load(stream), (FrameworkElement)component);
        }

        static void Fill(object element, XElement xml, FrameworkElement scope)
        {
            foreach (var attribute in xml.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name != x + "Class"))
            {
                string name = attribute.Name.LocalName;
                if (attribute.Name == x + "Name")
                {
                    ((FrameworkElement)element).Name = attribute.Value;
                    scope.names[attribute.Value] = element;
                }
                else if (name.Contains('.'))
                {
                    string[] owner = name.Split('.');
                    var property = (DependencyProperty)TypeOf(owner[0]).GetField(owner[1] + "Property").GetValue(null);
                    ((DependencyObject)element).SetValue(property, Parse(attribute.Value, property.PropertyType));
                }
                else if (element.GetType().GetEvent(name) is EventInfo e)
                {
                    var handler = scope.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    e.AddEventHandler(element, handler.CreateDelegate(e.EventHandlerType, scope));
                }
                else
                {
                    var property = element.GetType().GetProperty(name);
                    property.SetValue(element, Parse(attribute.Value, property.PropertyType));
                }
            }
            foreach (var child in xml.Elements())
            {
                if (child.Name.LocalName.Contains('.'))
                {
                    var list = (IList)element.GetType().GetProperty(child.Name.LocalName.Split('.')[1]).GetValue(element);
                    foreach (var item in child.Elements())
                        list.Add(Create(item, scope));
                }
                else if (element is Panel panel)
                    panel.Children.Add((UIElement)Create(child, scope));
                else
                    ((UserControl)element).Content = (UIElement)Create(child, scope);
            }
        }

        static object Create(XElement xml, FrameworkElement scope)
        {
            object element = Activator.CreateInstance(TypeOf(xml.Name.LocalName));
            Fill(element, xml, scope);
            return element;
        }

        /// <summary>
        /// Looks only among this assembly's public types, by short name, and ignores XML
        /// namespaces. Silverlight's XAML parser, by contrast, maps each XAML namespace to its
        /// assemblies.
        /// </summary>
        static Type TypeOf(string name) => typeof(Application).Assembly.GetTypes().Single(t => t.Name == name && t.IsPublic);

        /// <summary>
        /// Uses Convert.ChangeType, so only enums and IConvertible values such as numbers and
        /// strings parse. Silverlight also turns text such as Margin="5,0" or Background="Red" into
        /// a Thickness or a Brush through type converters, which throws here.
        /// </summary>
        static object Parse(string value, Type type) => type.IsEnum ? Enum.Parse(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }
}
