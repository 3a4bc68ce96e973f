using System.Windows;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>A label whose text is Format filled with TextParameter0 ("{0}" when no Format is set).</summary>
    public class Label : System.Windows.Controls.Label
    {
        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(string), typeof(Label),
            new PropertyMetadata("{0}", (d, e) => ((Label)d).Refresh()));

        public static readonly DependencyProperty TextParameter0Property = DependencyProperty.Register("TextParameter0", typeof(object), typeof(Label),
            new PropertyMetadata(null, (d, e) => ((Label)d).Refresh()));

        public string Format
        {
            get { return (string)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        public object TextParameter0
        {
            get { return GetValue(TextParameter0Property); }
            set { SetValue(TextParameter0Property, value); }
        }

        private void Refresh()
        {
            Content = string.Format(Format ?? "{0}", TextParameter0);
        }
    }
}
