// Stand-in for MaterialDesignThemes' HintAssist: shows the hint in grey inside an empty TextBox or
// PasswordBox.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public static class HintAssist
    {
        public static readonly DependencyProperty HintProperty = DependencyProperty.RegisterAttached(
            "Hint", typeof(object), typeof(HintAssist), new PropertyMetadata(null, OnHintChanged));

        public static object GetHint(DependencyObject element)
        {
            return element.GetValue(HintProperty);
        }

        public static void SetHint(DependencyObject element, object value)
        {
            element.SetValue(HintProperty, value);
        }

        /// <summary>
        /// The hint is hooked only when first set, and is drawn only in an empty TextBox or
        /// PasswordBox. The library instead shows the hint through its control styles, and on other
        /// controls too.
        /// </summary>
        private static void OnHintChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Control control && e.OldValue == null)
            {
                control.Loaded += (sender, args) =>
                {
                    AdornerLayer layer = AdornerLayer.GetAdornerLayer(control);
                    if (layer != null && layer.GetAdorners(control) == null)
                        layer.Add(new HintAdorner(control));
                };
            }
        }

        private class HintAdorner : Adorner
        {
            private readonly Control control;

            public HintAdorner(Control control) : base(control)
            {
                this.control = control;
                IsHitTestVisible = false;
                if (control is TextBox textBox)
                    textBox.TextChanged += (sender, e) => InvalidateVisual();
                else if (control is PasswordBox passwordBox)
                    passwordBox.PasswordChanged += (sender, e) => InvalidateVisual();
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                bool empty = control is TextBox textBox ? textBox.Text.Length == 0
                    : control is PasswordBox passwordBox && passwordBox.Password.Length == 0;
                object hint = GetHint(control);
                if (!empty || hint == null)
                    return;
                var text = new FormattedText(hint.ToString(), CultureInfo.CurrentCulture, control.FlowDirection,
                    new Typeface(control.FontFamily, control.FontStyle, control.FontWeight, control.FontStretch),
                    control.FontSize, Brushes.Gray, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                drawingContext.DrawText(text, new Point(4, (control.ActualHeight - text.Height) / 2));
            }
        }
    }
}
