/*
 * A Popup that stays attached to its window and to its scrolling parent. On Loaded it hooks window
 * and ScrollViewer events. Moves and resizes nudge HorizontalOffset to force re-placement.
 * Deactivation, minimizing and scrolling the placement target out of view remove the IsOpen
 * binding to close the popup, while activation or scrolling back restores the binding saved at the
 * first load. Unloaded detaches the same handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Zalrevel.Extensions;

namespace Zalrevel.Controls {
    public class MovablePopup : Popup {
        private Window _wnd;
        private ScrollViewer _scrollViewer;
        private Binding _isOpenBinding;

        public MovablePopup() {
            Loaded += PopupLoaded;
            Unloaded += PopupUnloaded;
        }

        private void PopupLoaded(object sender, RoutedEventArgs arg) {
            // The binding is captured only once: after ClearIsOpenBinding has removed it, a later
            // Loaded would read null and the original binding would be lost.
            _isOpenBinding = _isOpenBinding ?? BindingOperations.GetBinding(this, IsOpenProperty);

            // cadre exterieur ...
            _wnd = Window.GetWindow(this);
            if (_wnd != null) {
                _wnd.SizeChanged += UpdatePopupLocation;
                _wnd.LayoutUpdated += UpdatePopupLocation;
                _wnd.LocationChanged += UpdatePopupLocation;
                _wnd.Activated += UpdatePopupVisibilityOnActivated;
                _wnd.Deactivated += UpdatePopupVisibilityOnDeactivated;
                _wnd.StateChanged += UpdatePopupVisibilityOnStateChanged;
            }

            // cadre parent ...
            _scrollViewer = PlacementTarget.FindVisualParent<ScrollViewer>();
            if (_scrollViewer == null) return;
            {
                _scrollViewer.ScrollChanged += UpdatePopupVisibilityOnScroll;
                _scrollViewer.ScrollChanged += UpdatePopupLocation;
            }
        }

        private void PopupUnloaded(object sender, RoutedEventArgs e) {
            if (_scrollViewer != null) {
                _scrollViewer.ScrollChanged -= UpdatePopupVisibilityOnScroll;
                _scrollViewer.ScrollChanged -= UpdatePopupLocation;
            }

            if (_wnd == null) return;
            {
                _wnd.SizeChanged -= UpdatePopupLocation;
                _wnd.LayoutUpdated -= UpdatePopupLocation;
                _wnd.LocationChanged -= UpdatePopupLocation;
                _wnd.Activated -= UpdatePopupVisibilityOnActivated;
                _wnd.Deactivated -= UpdatePopupVisibilityOnDeactivated;
                _wnd.StateChanged -= UpdatePopupVisibilityOnStateChanged;
            }
        }

        /// <summary>
        /// Removing the binding before setting IsOpen to false closes the popup without writing
        /// false back to the bound source, so restoring the binding later reopens the popup if the
        /// source is still true.
        /// </summary>
        private void ClearIsOpenBinding() {
            BindingOperations.ClearBinding(this, IsOpenProperty);
            IsOpen = false;
        }

        private void SetIsOpenBinding() {
            // If IsOpen was never bound, there is nothing to restore and the popup stays closed
            // after a clear.
            if (_isOpenBinding == null) return;
            BindingOperations.SetBinding(this, IsOpenProperty, _isOpenBinding);
        }

        //INFO : Lévène sur le SO http://stackoverflow.com/questions/1759465/wpf-combobox-drop-down-closes-when-scrolling
        private void UpdatePopupVisibilityOnScroll(object sender, ScrollChangedEventArgs e) {
            // Without a placement target or a ScrollViewer there is nothing to test, so the
            // binding is left as it was.
            if (PlacementTarget == null || _scrollViewer == null) return;
            if (((FrameworkElement) PlacementTarget).IsVisibleIn(_scrollViewer, true)) {
                SetIsOpenBinding();
            } else {
                ClearIsOpenBinding();
            }
        }

        private void UpdatePopupVisibilityOnStateChanged(object sender, EventArgs e) {
            if (_wnd.WindowState == WindowState.Minimized) {
                ClearIsOpenBinding();
            }
        }

        //INFO : Necessaire car la popup peut etre affichee dans une fenetre design, en s'incrustant sur la fenetre appelante.
        private void UpdatePopupVisibilityOnActivated(object sender, EventArgs eventArgs) {
            SetIsOpenBinding();
        }

        private void UpdatePopupVisibilityOnDeactivated(object sender, EventArgs eventArgs) {
            ClearIsOpenBinding();
        }

        //INFO : Lévène sur le SO http://stackoverflow.com/questions/9564020/wpf-popups-child-window-while-trying-to-maintain-its-position-relative-to-the-p
        private void UpdatePopupLocation(object sender, EventArgs eventArgs) {
            // Changing HorizontalOffset and setting it back makes the Popup recompute its screen
            // position, because a Popup does not follow its window's movement on its own. The net
            // offset is unchanged.
            var offsetToUpdate = HorizontalOffset;
            HorizontalOffset += 1.0;
            HorizontalOffset = offsetToUpdate;
        }
    }
}
