/*
 * Gives elements an opt-in attached flag that moves keyboard focus to them once they load. Turning
 * the flag on subscribes a Loaded handler, and turning it off unsubscribes it. That handler defers
 * the focusing work at Input priority and drops it if the element unloads first. The two other
 * flags are read only inside that deferred work and apply only to a TextBox, so they take effect
 * only alongside FocusOnLoad.
 */
namespace Zalrevel.Behaviors
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Extensions;

    public class FocusBehavior
    {
        public static readonly DependencyProperty FocusOnLoadProperty =
            DependencyProperty.RegisterAttached("FocusOnLoad", typeof(bool), typeof(FocusBehavior), new PropertyMetadata(false, OnFocusOnLoadChanged));

        public static readonly DependencyProperty SetTextBoxCaretInEndProperty =
            DependencyProperty.RegisterAttached("SetTextBoxCaretInEnd", typeof(bool), typeof(FocusBehavior));

        public static readonly DependencyProperty SelectAllOnLoadProperty =
            DependencyProperty.RegisterAttached("SelectAllOnLoad", typeof(bool), typeof(FocusBehavior));

        public static bool GetFocusOnLoad(DependencyObject obj)
        {
            return (bool)obj.GetValue(FocusOnLoadProperty);
        }

        public static void SetFocusOnLoad(DependencyObject obj, bool value)
        {
            obj.SetValue(FocusOnLoadProperty, value);
        }

        public static bool GetSetTextBoxCaretInEnd(DependencyObject obj)
        {
            return (bool)obj.GetValue(SetTextBoxCaretInEndProperty);
        }

        public static void SetSetTextBoxCaretInEnd(DependencyObject obj, bool value)
        {
            obj.SetValue(SetTextBoxCaretInEndProperty, value);
        }

        public static bool GetSelectAllOnLoad(DependencyObject obj)
        {
            return (bool)obj.GetValue(SelectAllOnLoadProperty);
        }

        public static void SetSelectAllOnLoad(DependencyObject obj, bool value)
        {
            obj.SetValue(SelectAllOnLoadProperty, value);
        }

        /// <summary>
        /// Runs only when the stored value actually changes, so setting true twice does not attach
        /// the Loaded handler twice. Targets that are not FrameworkElements are ignored because
        /// they have no Loaded event.
        /// </summary>
        private static void OnFocusOnLoadChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var newValue = (bool)e.NewValue;
            if (!(sender is FrameworkElement frameworkElement))
            {
                return;
            }

            if (newValue)
            {
                frameworkElement.Loaded += FocusOnControlLoaded;
            }
            else
            {
                frameworkElement.Loaded -= FocusOnControlLoaded;
            }
        }

        public static void FocusOnControlLoaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is FrameworkElement frameworkElement))
            {
                return;
            }

            // Set by the local Unloaded handler. The deferred action checks it because the element
            // can leave the tree between Loaded and the moment the deferred action runs.
            var isUnloaded = false;

            void OnFrameworkElementUnloaded(object o, RoutedEventArgs args)
            {
                isUnloaded = true;
                frameworkElement.Unloaded -= OnFrameworkElementUnloaded;
            }

            frameworkElement.Unloaded += OnFrameworkElementUnloaded;

            ActionExtensions.ExecuteInUiThreadAsync(() =>
            {
                // Unhooks first on every path, so the Unloaded handler never outlives this one
                // Loaded pass, even when the element stays loaded.
                frameworkElement.Unloaded -= OnFrameworkElementUnloaded;

                if (isUnloaded)
                {
                    return;
                }

                var window = Window.GetWindow(frameworkElement);
                if (window == null)
                {
                    return;
                }

                // Makes the element the focused element of its window's focus scope.
                FocusManager.SetFocusedElement(window, frameworkElement);

                if (frameworkElement is TextBox textBox)
                {
                    if ((bool)textBox.GetValue(SetTextBoxCaretInEndProperty))
                    {
                        textBox.CaretIndex = textBox.Text.Length;
                    }

                    // Runs after the caret move, so when both flags are set the whole text ends up
                    // selected.
                    if ((bool)textBox.GetValue(SelectAllOnLoadProperty))
                    {
                        textBox.SelectAll();
                    }
                }
            }, DispatcherPriority.Input);
        }
    }
}
