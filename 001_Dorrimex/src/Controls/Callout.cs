/*
 * A content control that adds an Item property holding any object and a LineBrush property, both
 * plain dependency properties with no default values or change callbacks, so a template can bind
 * to them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dorrimex.Controls
{
    public class Callout : ContentControl
    {
        public static readonly DependencyProperty ItemProperty;
        public static readonly DependencyProperty LineBrushProperty;

        public object Item
        {
            get => GetValue(ItemProperty);
            set => SetValue(ItemProperty, value);
        }

        public Brush LineBrush
        {
            get => (Brush) GetValue(LineBrushProperty);
            set => SetValue(LineBrushProperty, value);
        }

        static Callout()
        {
            ItemProperty = DependencyProperty.Register(nameof(Item), typeof(object), typeof(Callout));
            LineBrushProperty =
                DependencyProperty.Register(nameof(LineBrush), typeof(Brush), typeof(Callout));
            // Without this override WPF would apply ContentControl's default style rather than a
            // style keyed to Callout.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Callout),
                new FrameworkPropertyMetadata(typeof(Callout)));
        }
    }
}
