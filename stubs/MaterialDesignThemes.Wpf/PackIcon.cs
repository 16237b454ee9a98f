// Stand-in for MaterialDesignThemes' PackIcon: draws the icons the program names in its foreground.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public enum PackIconKind
    {
        /// <summary>
        /// The library's enum has thousands of kinds, but only this one is drawn here.
        /// </summary>
        Magnify
    }

    public class PackIcon : Control
    {
        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
            nameof(Kind), typeof(PackIconKind), typeof(PackIcon),
            new FrameworkPropertyMetadata(PackIconKind.Magnify, FrameworkPropertyMetadataOptions.AffectsRender));

        public PackIcon()
        {
            // A fixed white, unlike the library, whose icon inherits its parent's Foreground.
            Foreground = Brushes.White;
        }

        public PackIconKind Kind
        {
            get { return (PackIconKind)GetValue(KindProperty); }
            set { SetValue(KindProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Drawn on a 24 x 24 grid, scaled to the icon's size.
            double scale = System.Math.Min(ActualWidth, ActualHeight) / 24;
            var pen = new Pen(Foreground, 2.5 * scale) { StartLineCap = PenLineCap.Round, EndLineCap = PenLineCap.Round };
            switch (Kind)
            {
                case PackIconKind.Magnify:
                    drawingContext.DrawEllipse(null, pen, new Point(10 * scale, 10 * scale), 6 * scale, 6 * scale);
                    drawingContext.DrawLine(pen, new Point(14.5 * scale, 14.5 * scale), new Point(20 * scale, 20 * scale));
                    break;
            }
        }
    }
}
