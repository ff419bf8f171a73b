// Stand-in of the Silverlight runtime: its value types, enums and base classes, plain.
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace System.Windows
{
    public record struct Point(double X, double Y);

    public record struct Rect(double X, double Y, double Width, double Height)
    {
        public double Left => X;
        public double Top => Y;
        public double Right => X + Width;
        public double Bottom => Y + Height;
    }

    public record struct Thickness(double Left, double Top, double Right, double Bottom)
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength) { }
    }

    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }

    public class RoutedEventArgs : EventArgs { }
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class DependencyProperty
    {
        internal DependencyProperty(Type propertyType) { PropertyType = propertyType; }
        internal Type PropertyType { get; }
    }

    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        /// <summary>
        /// The dispatcher of the application that was running when this object was made.
        /// </summary>
        public Dispatcher Dispatcher { get; } = Dispatcher.Current;

        public void SetValue(DependencyProperty dp, object value) => values[dp] = value;

        public object GetValue(DependencyProperty dp) => values.TryGetValue(dp, out var value) ? value : null;
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
    }

    /// <summary>
    /// With no layout engine, ActualWidth and ActualHeight are Width and Height.
    /// </summary>
    public class FrameworkElement : UIElement
    {
        internal readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public string Name { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public double ActualWidth => double.IsNaN(Width) ? 0 : Width;
        public double ActualHeight => double.IsNaN(Height) ? 0 : Height;
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;
        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;

        /// <summary>
        /// Looks in the name scope that Application.LoadComponent filled for this component.
        /// </summary>
        public object FindName(string name) => names.TryGetValue(name, out var element) ? element : null;
    }
}

namespace System.Windows.Threading
{
    /// <summary>
    /// The UI thread's queue: actions wait here until the host pumps them with RunNext.
    /// </summary>
    public class Dispatcher
    {
        /// <summary>
        /// Each new Application gets a dispatcher of its own.
        /// </summary>
        internal static Dispatcher Current = new Dispatcher();

        readonly Queue<Action> pending = new Queue<Action>();

        public void BeginInvoke(Action a)
        {
            lock (pending)
                pending.Enqueue(a);
        }

        /// <summary>
        /// The host's message loop: runs the oldest waiting action; false when none waits.
        /// </summary>
        public bool RunNext()
        {
            Action a;
            lock (pending)
                if (!pending.TryDequeue(out a))
                    return false;
            a();
            return true;
        }
    }
}
