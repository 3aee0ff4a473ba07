/*
 * A control that opens and closes a popup from a button in its template. The template's
 * PART_Button toggles IsPopupOpen, which binds two-way by default, so a bound source follows each
 * click. The remaining properties carry the popup's content, target and styles for the template to
 * use.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace Zalrevel.Controls {
    /// <summary>
    /// Content written between the control's XAML tags is assigned to PopupContent.
    /// </summary>
    [ContentProperty(nameof(PopupContent))]
    public class InfoButton : Control {
        public static readonly DependencyProperty IsPopupOpenProperty;
        public static readonly DependencyProperty PopupTargetProperty;
        public static readonly DependencyProperty PopupContentProperty;
        public static readonly DependencyProperty PopupStyleProperty;
        public static readonly DependencyProperty ButtonStyleProperty;

        static InfoButton() {
            IsPopupOpenProperty = DependencyProperty.Register(
                nameof(IsPopupOpen),
                typeof(bool),
                typeof(InfoButton),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            PopupTargetProperty = DependencyProperty.Register(
                nameof(PopupTarget),
                typeof(object),
                typeof(InfoButton));
            PopupContentProperty = DependencyProperty.Register(
                nameof(PopupContent),
                typeof(object),
                typeof(InfoButton));
            PopupStyleProperty = DependencyProperty.Register(
                nameof(PopupStyle),
                typeof(Style),
                typeof(InfoButton));
            ButtonStyleProperty = DependencyProperty.Register(
                nameof(ButtonStyle),
                typeof(Style),
                typeof(InfoButton));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(InfoButton), new FrameworkPropertyMetadata(typeof(InfoButton)));
        }

        public bool IsPopupOpen {
            get => (bool) GetValue(IsPopupOpenProperty);
            set => SetValue(IsPopupOpenProperty, value);
        }

        public object PopupTarget {
            get => GetValue(PopupTargetProperty);
            set => SetValue(PopupTargetProperty, value);
        }

        public object PopupContent {
            get => GetValue(PopupContentProperty);
            set => SetValue(PopupContentProperty, value);
        }

        /// <summary>
        /// PopupStyle and ButtonStyle are never read by this class's own code, so any effect they
        /// have comes from what the template binds to them.
        /// </summary>
        public Style PopupStyle {
            get => (Style) GetValue(PopupStyleProperty);
            set => SetValue(PopupStyleProperty, value);
        }

        public Style ButtonStyle {
            get => (Style) GetValue(ButtonStyleProperty);
            set => SetValue(ButtonStyleProperty, value);
        }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            // If the template lacks PART_Button, or it is not a ButtonBase, the control has no
            // toggle and IsPopupOpen changes only when it is set from outside.
            if (!(GetTemplateChild("PART_Button") is ButtonBase buttonBase)) return;

            // Each click flips the current value, so a popup that was closed elsewhere by setting
            // IsPopupOpen to false opens again on the next click.
            buttonBase.Click += (sender, args) => IsPopupOpen = !IsPopupOpen;
        }
    }
}
