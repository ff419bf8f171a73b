// Stand-in of the Silverlight runtime: the controls and shapes the program shows, plain, with no
// layout or rendering.
using System.Collections.Generic;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement { }

    public class UserControl : Control
    {
        public UIElement Content { get; set; }
    }

    public class TextBox : Control
    {
        public string Text { get; set; }
        public bool IsReadOnly { get; set; }
    }

    public class HyperlinkButton : Control
    {
        public object Content { get; set; }
        public event RoutedEventHandler Click;

        /// <summary>
        /// The user's click, which the host passes on.
        /// </summary>
        public void PerformClick() => Click?.Invoke(this, new RoutedEventArgs());
    }

    public class Border : FrameworkElement
    {
        public Brush BorderBrush { get; set; }
        public Thickness BorderThickness { get; set; }
        public Brush Background { get; set; }
    }

    public class Panel : FrameworkElement
    {
        /// <summary>
        /// A plain list, so one element can be added to two panels here. Silverlight throws when an
        /// element that already has a parent is added again.
        /// </summary>
        public List<UIElement> Children { get; } = new List<UIElement>();
    }

    public class RowDefinition : DependencyObject
    {
        public string Height { get; set; }
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = new DependencyProperty(typeof(int));
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
    }
}

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
    }

    public class Rectangle : Shape { }

    public class Line : Shape
    {
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
    }
}
