/*
 * Keeps a PasswordBox's text in sync with a bindable SecureString (Password) and with a plain
 * string (OpenPassword) that is used while reveal is on. Setting Attach to true hooks the box's
 * PasswordChanged, focus and visibility events, so typing flows from PasswordChanged into Password
 * and HasPassword. A Password value set from outside flows back into the box through
 * OnPasswordPropertyChanged. Toggling IsRevealEnabled, usually from a button that names the box
 * through RevealButtonControl, copies the text between Password and OpenPassword and then moves
 * focus and caret. The IsUpdating flag and the temporary removal of the PasswordChanged handler
 * stop these copies from echoing back into their source.
 */
using Zalrevel.Extensions;
using System.Security;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;

namespace Zalrevel.Behaviors
{
    public static class PasswordBoxBehavior
    {
        /// <summary>
        /// Holds the secret for binding; its change callback pushes each non-null value that
        /// differs from the old one into the box.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached(
         "Password",
         typeof(SecureString),
         typeof(PasswordBoxBehavior),
         new FrameworkPropertyMetadata(OnPasswordPropertyChanged));

        public static SecureString GetPassword(DependencyObject obj) => (SecureString)obj.GetValue(PasswordProperty);

        public static void SetPassword(DependencyObject obj, SecureString value) => obj.SetValue(PasswordProperty, value);

        private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null value is ignored, so clearing the property to null leaves the box's text as
            // it is, and the read-only check at the end is skipped too.
            if (!(sender is PasswordBox passwordBox) || e.NewValue == null) return;

            // only handle this event when the property is attached to a PasswordBox and
            // when the BoundPassword property has been set to a non-null value
            // and when the new BoundPassword value differs from the old one
            if (e.NewValue is SecureString newPassword && (!(e.OldValue is SecureString oldPassword) || !newPassword.IsEqual(oldPassword)))
            {
                // we don't want to cause a feedback loop,
                // so let's temporarily unregister the event
                passwordBox.PasswordChanged -= PasswordChanged;
                // IsUpdating is true only while PasswordChanged is pushing the box's own text into
                // Password; skipping then keeps the box from being reassigned the text it just
                // produced.
                if (!GetIsUpdating(passwordBox))
                {
                    // we update the content of the PasswordBox
                    // to display the text with all the special characters
                    passwordBox.Password = newPassword.ToPlainString();

                    // HasPassword follows the new length: a 3-character value sets it true and an
                    // empty one sets it false.
                    bool hadPassword = (newPassword.Length > 0);
                    SetHasPassword(passwordBox, hadPassword);

                    // set content of open password box to empty when we clear a previous password
                    if (newPassword.Length == 0)
                    {
                        // Clearing also empties OpenPassword, so the plain copy does not keep the
                        // old text after the secret is cleared.
                        SetOpenPassword(passwordBox, string.Empty);
                    }
                }

                // now, let's reattach our event, if Attach has it attached
                if (GetAttach(passwordBox))
                {
                    passwordBox.PasswordChanged += PasswordChanged;
                }
            }

            // This runs for any non-null value, even an unchanged one. A read-only box is forced
            // out of reveal mode, which runs OnIsRevealEnabledPropertyChanged with reveal off.
            if (GetIsReadOnly(passwordBox) && GetIsRevealEnabled(passwordBox))
            {
              SetIsRevealEnabled(passwordBox, false);
            }
        }

        /// <summary>
        /// Switch that wires the box's events; Password is updated from typing only while this is
        /// true.
        /// </summary>
        public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached(
            "Attach",
            typeof(bool),
            typeof(PasswordBoxBehavior),
            new PropertyMetadata(false, Attach));

        public static void SetAttach(DependencyObject obj, bool value) => obj.SetValue(AttachProperty, value);

        public static bool GetAttach(DependencyObject obj) => (bool)obj.GetValue(AttachProperty);

        private static void Attach(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is PasswordBox passwordBox)) return;

            // Handlers are removed only when the old value was true and added only when the new
            // one is, so toggling the switch does not register any handler twice.
            if ((bool)e.OldValue)
            {
                passwordBox.PasswordChanged -= PasswordChanged;

                passwordBox.GotFocus -= PasswordBoxOnGotFocus;
                passwordBox.LostFocus -= PasswordBoxOnLostFocus;
                passwordBox.IsVisibleChanged -= PasswordBoxOnIsVisibleChanged;
            }

            if (!(bool)e.NewValue) return;

            passwordBox.PasswordChanged += PasswordChanged;

            passwordBox.GotFocus += PasswordBoxOnGotFocus;
            passwordBox.LostFocus += PasswordBoxOnLostFocus;
            passwordBox.IsVisibleChanged += PasswordBoxOnIsVisibleChanged;
        }

        /// <summary>
        /// Plain-text copy of the password used while reveal is on. It defaults to null, and
        /// OpenPasswordChanged ignores the first change away from null.
        /// </summary>
        public static readonly DependencyProperty OpenPasswordProperty = DependencyProperty.RegisterAttached("OpenPassword",
                                                                      typeof(string),
                                                                      typeof(PasswordBoxBehavior),
                                                                      new PropertyMetadata(OpenPasswordChanged));

        public static string GetOpenPassword(DependencyObject obj) => (string)obj.GetValue(OpenPasswordProperty);

        public static void SetOpenPassword(DependencyObject obj, string value) => obj.SetValue(OpenPasswordProperty, value);

        /// <summary>
        /// Nullable bool that defaults to false. GotFocus and LostFocus keep it current, and
        /// setting it to true from outside moves focus to the box or to its reveal text box.
        /// </summary>
        public static readonly DependencyProperty IsFocusedProperty =
          DependencyProperty.RegisterAttached("IsFocused", typeof(bool?), typeof(PasswordBoxBehavior), new UIPropertyMetadata(false, OnIsFocusedPropertyChanged));

        private static void OnIsFocusedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to true on a visible box acts; null, false and hidden boxes are
            // ignored. The callback fires only on a change, so setting true while it is already
            // true does nothing.
            if (!(sender is PasswordBox passwordBox) || e.NewValue == null || !(bool)e.NewValue || !passwordBox.IsVisible) return;

            Focus(passwordBox, GetIsRevealEnabled(passwordBox));
        }

        public static bool? GetIsFocused(DependencyObject obj) => (bool?)obj.GetValue(IsFocusedProperty);

        public static void SetIsFocused(DependencyObject obj, bool? value) => obj.SetValue(IsFocusedProperty, value);

        private static void PasswordBoxOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is FrameworkElement fm)) return;

            if ((bool)e.NewValue && fm.IsFocused) return;

            if ((bool)e.NewValue) return;

            // Only hiding matters here. When the box becomes invisible, reveal is switched off,
            // which copies OpenPassword back into Password unless the box is read-only.
            SetIsRevealEnabled(fm, false);
        }

        private static void PasswordBoxOnLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            SetIsFocused(sender as DependencyObject, false);
        }

        private static void PasswordBoxOnGotFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            // Focus gained while hidden is not recorded, just as OnIsFocusedPropertyChanged
            // ignores hidden boxes.
            if (sender is FrameworkElement element && element.IsVisible)
            {
                SetIsFocused(element, true);
            }
        }

        public static readonly DependencyProperty IsRevealEnabledProperty =
          DependencyProperty.RegisterAttached("IsRevealEnabled", typeof(bool), typeof(PasswordBoxBehavior), new FrameworkPropertyMetadata(OnIsRevealEnabledPropertyChanged));

        public static bool GetIsRevealEnabled(DependencyObject obj) => (bool)obj.GetValue(IsRevealEnabledProperty);

        public static void SetIsRevealEnabled(DependencyObject obj, bool value) => obj.SetValue(IsRevealEnabledProperty, value);

        private static void OnIsRevealEnabledPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is PasswordBox passwordBox) || e.NewValue == null || e.NewValue == e.OldValue) return;

            var revealEnabled = (bool)e.NewValue;

            // Turning reveal on copies Password's plain text into OpenPassword, or an empty string
            // when Password is null.
            if (revealEnabled)
            {
                string open = string.Empty;

                SecureString securePassword = GetPassword(passwordBox);
                if (securePassword != null)
                {
                    open = securePassword.ToPlainString();
                }

                SetOpenPassword(passwordBox, open);
            }
            else
            {
                // Turning reveal off writes OpenPassword back into Password, so a change made to
                // OpenPassword while revealed is kept. A read-only box or a null OpenPassword
                // leaves Password as it is.
                var open = GetOpenPassword(passwordBox);
                var isReadOnly = GetIsReadOnly(passwordBox);
                if (open != null && !isReadOnly)
                {
                    SetPassword(passwordBox, open.FromPlainString());
                }
            }

            // focus passwordbox that's in the current visual tree
            if (!passwordBox.IsLoaded || !GetHasRevealButton(passwordBox)) return;

            FocusAndSetCaret(passwordBox, revealEnabled);
        }

        /// <summary>
        /// Read-only mode blocks copying OpenPassword into Password, forces reveal off when
        /// Password is set, and skips caret placement.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
          DependencyProperty.RegisterAttached("IsReadOnly", typeof(bool), typeof(PasswordBoxBehavior), new FrameworkPropertyMetadata(null));

        public static bool GetIsReadOnly(DependencyObject obj) => (bool)obj.GetValue(IsReadOnlyProperty);

        public static void SetIsReadOnly(DependencyObject obj, bool value) => obj.SetValue(IsReadOnlyProperty, value);

        public static readonly DependencyProperty IsOpenPasswordReadOnlyProperty =
          DependencyProperty.RegisterAttached("IsOpenPasswordReadOnly", typeof(bool), typeof(PasswordBoxBehavior), new FrameworkPropertyMetadata(false));

        public static bool GetIsOpenPasswordReadOnly(DependencyObject obj) => (bool)obj.GetValue(IsOpenPasswordReadOnlyProperty);

        public static void SetIsOpenPasswordReadOnly(DependencyObject obj, bool value) => obj.SetValue(IsOpenPasswordReadOnlyProperty, value);

        /// <summary>
        /// Must be true, and the box loaded, for a reveal toggle to move focus and caret.
        /// </summary>
        public static readonly DependencyProperty HasRevealButtonProperty =
           DependencyProperty.RegisterAttached("HasRevealButton", typeof(bool), typeof(PasswordBoxBehavior), new FrameworkPropertyMetadata(null));

        public static bool GetHasRevealButton(DependencyObject obj) => (bool)obj.GetValue(HasRevealButtonProperty);

        public static void SetHasRevealButton(DependencyObject obj, bool value) => obj.SetValue(HasRevealButtonProperty, value);

        /// <summary>
        /// Set by both sync directions to whether the current text is non-empty.
        /// </summary>
        public static readonly DependencyProperty HasPasswordProperty =
          DependencyProperty.RegisterAttached("HasPassword", typeof(bool), typeof(PasswordBoxBehavior), new FrameworkPropertyMetadata(null));

        public static bool GetHasPassword(DependencyObject obj) => (bool)obj.GetValue(HasPasswordProperty);

        public static void SetHasPassword(DependencyObject obj, bool value) => obj.SetValue(HasPasswordProperty, value);

        /// <summary>
        /// Private per-box re-entrancy flag, true only for the duration of PasswordChanged.
        /// </summary>
        private static readonly DependencyProperty IsUpdatingProperty =
           DependencyProperty.RegisterAttached("IsUpdating", typeof(bool), typeof(PasswordBoxBehavior));

        private static bool GetIsUpdating(DependencyObject obj) => (bool)obj.GetValue(IsUpdatingProperty);

        private static void SetIsUpdating(DependencyObject obj, bool value) => obj.SetValue(IsUpdatingProperty, value);

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;

            // The flag is raised before SetPassword because OnPasswordPropertyChanged runs
            // synchronously inside that call. With the flag set, it leaves the box's text alone.
            SetIsUpdating(passwordBox, true);

            if (passwordBox != null)
            {
              SetPassword(passwordBox, passwordBox.SecurePassword);
              SetHasPassword(passwordBox, passwordBox.SecurePassword.Length > 0);
            }

            SetIsUpdating(passwordBox, false);
        }

        /// <summary>
        /// Set on a Button, pointing at the PasswordBox whose reveal state the button's clicks
        /// toggle.
        /// </summary>
        public static readonly DependencyProperty RevealButtonControlProperty = DependencyProperty.RegisterAttached("RevealButtonControl", typeof(Control), typeof(PasswordBoxBehavior), new FrameworkPropertyMetadata(OnRevealButtonControlPropertyChanged));

        public static Control GetRevealButtonControl(DependencyObject obj) => (Control)obj.GetValue(RevealButtonControlProperty);

        public static void SetRevealButtonControl(DependencyObject obj, Control value) => obj.SetValue(RevealButtonControlProperty, value);

        private static void OnRevealButtonControlPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null) return;

            if (!(sender is Button button)) return;

            // Removing before adding keeps a single Click handler even when the property is
            // reassigned.
            button.Click -= RevealButtonOnClick;
            button.Click += RevealButtonOnClick;
        }

        private static void RevealButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            ShowHideReveal(sender);
        }

        private static void ShowHideReveal(object sender)
        {
            if (!(sender is DependencyObject obj)) return;

            var control = GetRevealButtonControl(obj);
            // Reads the target from the clicked button and flips its IsRevealEnabled; the change
            // callback then does the copying and focusing.
            SetIsRevealEnabled(control, !GetIsRevealEnabled(control));
        }

        private static void OpenPasswordChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Acts only on a change between two non-null strings, so the first value assigned over
            // the null default is not pushed into Password.
            if (!(sender is PasswordBox passwordBox) || e.NewValue == null || e.OldValue == null || e.NewValue == e.OldValue) return;

            var openPassword = (string)e.NewValue;

            bool revealEnabled = GetIsRevealEnabled(passwordBox);
            bool isReadOnly = GetIsReadOnly(passwordBox);

            if (!revealEnabled || isReadOnly) return;

            // update regular transparent (just masked) passwordBox when reveal is used and passwordbox is not in readonly mode
            SetPassword(passwordBox, openPassword.FromPlainString());

        }

        private static void FocusAndSetCaret(PasswordBox passwordBox, bool isRevealEnabled)
        {
            if (GetIsReadOnly(passwordBox)) return;

            // The work is handed to ActionExtensions.ExecuteInUiThreadAsync at
            // DispatcherPriority.Input rather than done inline in the property callback.
            ActionExtensions.ExecuteInUiThreadAsync(() =>
            {
                if (isRevealEnabled)
                {
                    var textBoxPasswordPart = GetOpenPasswordTextBox(passwordBox);
                    if (textBoxPasswordPart == null) return;

                    Focus(textBoxPasswordPart);

                    // The caret goes to the end with nothing selected: text "abcd" gives
                    // SelectionStart 4 and SelectionLength 0.
                    var length = textBoxPasswordPart.Text.Length;
                    textBoxPasswordPart.SelectionStart = length;
                    textBoxPasswordPart.SelectionLength = 0;
                }
                else
                {
                    Focus(passwordBox);

                    // SetSelection calls the box's non-public Select method to place the caret
                    // after the last character, for example start 5 and length 0 for a
                    // five-character password.
                    SetSelection(passwordBox, passwordBox.SecurePassword.Length, 0);
                }

            }, DispatcherPriority.Input);
        }

        private static void Focus(PasswordBox passwordBox, bool isRevealEnabled)
        {
            ActionExtensions.ExecuteInUiThreadAsync(() =>
            {
                // Focuses the first TextBox inside the box when revealed, otherwise the box
                // itself. A missing text box gives null, which Focus(Control) ignores.
                var textBox = isRevealEnabled ? GetOpenPasswordTextBox(passwordBox) : (Control)passwordBox;
                Focus(textBox);

            }, DispatcherPriority.Input);
        }

        private static TextBox GetOpenPasswordTextBox(PasswordBox passwordBox)
        {
            // Returns the TextBox found by FindVisualChild in the box's visual tree; callers
            // handle a null result.
            return passwordBox.FindVisualChild<TextBox>();
        }

        private static void Focus(Control control)
        {
            if (control == null) return;

            var parentWindow = Window.GetWindow(control);
            // An element that is not inside a Window, where GetWindow returns null, is left
            // unfocused.
            if (parentWindow == null) return;

            // Sets logical focus in the window's focus scope first, then asks for keyboard focus
            // with control.Focus().
            FocusManager.SetFocusedElement(parentWindow, control);

            control.Focus();
        }

        private static void SetSelection(PasswordBox passwordBox, int start, int length)
        {
            // Looks up the instance method Select among non-public members; if it is not found,
            // the null-conditional call does nothing.
            passwordBox.GetType().GetMethod("Select", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(passwordBox, new object[] { start, length });
        }
    }
}
