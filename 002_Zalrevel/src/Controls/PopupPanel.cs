/*
 * A control that shows PopupContent in a popup beside PopupTarget, with ArrowAlignment choosing
 * the vertical placement. OnApplyTemplate fetches PART_Popup and PART_CloseButton. Loaded depends
 * on those parts: it binds the popup's IsOpen two-way to IsPopupOpen, installs custom placement,
 * and hooks window and ScrollViewer events. Window moves and scrolls re-place the popup.
 * Deactivation, minimizing, or scrolling the target out of view removes the binding to hide the
 * popup, and the reverse events add it back. Unloaded detaches the window and scroll handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Zalrevel.Extensions;

namespace Zalrevel.Controls {
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    [TemplatePart(Name = "PART_CloseButton", Type = typeof(Button))]
    public class PopupPanel : Control {
        public static readonly DependencyProperty ArrowAlignmentProperty;
        public static readonly DependencyProperty PopupTargetProperty;
        public static readonly DependencyProperty PopupContentProperty;
        public static readonly DependencyProperty IsPopupOpenProperty;
        public static readonly DependencyProperty ShowCloseButtonProperty;
        /// <summary>
        /// _currentWindow and _parentScroll keep the instances that received handlers on Loaded, so
        /// that Unloaded detaches from the same ones.
        /// </summary>
        private Window _currentWindow;
        private Popup _popup;
        private Button _closeButton;
        private ScrollViewer _parentScroll;

        static PopupPanel() {
            ArrowAlignmentProperty = DependencyProperty.Register(
                nameof(ArrowAlignment),
                typeof(VerticalAlignment),
                typeof(PopupPanel),
                new PropertyMetadata(VerticalAlignment.Center));
            PopupTargetProperty = DependencyProperty.Register(
                nameof(PopupTarget),
                typeof(UIElement),
                typeof(PopupPanel));
            PopupContentProperty = DependencyProperty.Register(
                nameof(PopupContent),
                typeof(object),
                typeof(PopupPanel));
            IsPopupOpenProperty = DependencyProperty.Register(
                nameof(IsPopupOpen),
                typeof(bool),
                typeof(PopupPanel),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            ShowCloseButtonProperty = DependencyProperty.Register(
                nameof(ShowCloseButton),
                typeof(bool),
                typeof(PopupPanel),
                new PropertyMetadata(true));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PopupPanel), new FrameworkPropertyMetadata(typeof(PopupPanel)));
        }

        public PopupPanel() {
            Loaded += PopupControlLoaded;
            Unloaded += PopupControlUnloaded;
        }

        /// <summary>
        /// Either part may be missing or of another type, leaving the field null, so the methods
        /// that use these fields check for null first.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            _popup = GetTemplateChild("PART_Popup") as Popup;
            _closeButton = GetTemplateChild("PART_CloseButton") as Button;
        }

        public VerticalAlignment ArrowAlignment {
            get => (VerticalAlignment) GetValue(ArrowAlignmentProperty);
            set => SetValue(ArrowAlignmentProperty, value);
        }

        public UIElement PopupTarget {
            get => (UIElement) GetValue(PopupTargetProperty);
            set => SetValue(PopupTargetProperty, value);
        }

        public object PopupContent {
            get => GetValue(PopupContentProperty);
            set => SetValue(PopupContentProperty, value);
        }

        public bool IsPopupOpen {
            get => (bool) GetValue(IsPopupOpenProperty);
            set => SetValue(IsPopupOpenProperty, value);
        }

        public bool ShowCloseButton {
            get => (bool) GetValue(ShowCloseButtonProperty);
            set => SetValue(ShowCloseButtonProperty, value);
        }

        private void PopupControlLoaded(object sender, RoutedEventArgs arg) {
            // cadre exterieur ...
            _currentWindow = Window.GetWindow(this);
            if (_currentWindow != null) {
                _currentWindow.LocationChanged += InvalidatePopupPosition;
                _currentWindow.SizeChanged += InvalidatePopupPosition;
                _currentWindow.Activated += InvalidatePopupVisibilityOnActivated;
                _currentWindow.Deactivated += InvalidatePopupVisibilityOnDeactivated;
                _currentWindow.StateChanged += InvalidatePopupVisibilityOnStateChanged;
            }

            if (_closeButton != null) {
                _closeButton.Click += closeButton_Click;
            }

            // Without PART_Popup there is nothing to bind or place, so scroll tracking is skipped
            // too.
            if (_popup == null) return;
            SetIsPopupOpenBinding();
            _popup.CustomPopupPlacementCallback = CustomPopupPlacementCallback;

            // A PopupTarget that is null or is not a FrameworkElement leaves Placement and
            // PlacementTarget untouched and sets up no scroll tracking.
            var fe = PopupTarget as FrameworkElement;
            if (fe == null) return;
            _popup.Placement = PlacementMode.Custom;
            _popup.PlacementTarget = fe;

            // cadre parent ...
            _parentScroll = fe.FindVisualParent<ScrollViewer>();
            if (_parentScroll == null) return;
            {
                _parentScroll.ScrollChanged += InvalidatePopupVisibilityOnScroll;
                _parentScroll.ScrollChanged += InvalidatePopupPosition;
            }
        }

        private void PopupControlUnloaded(object sender, RoutedEventArgs e) {
            if (_parentScroll != null) {
                _parentScroll.ScrollChanged -= InvalidatePopupVisibilityOnScroll;
                _parentScroll.ScrollChanged -= InvalidatePopupPosition;
            }

            if (_currentWindow == null) return;
            {
                _currentWindow.LocationChanged -= InvalidatePopupPosition;
                _currentWindow.SizeChanged -= InvalidatePopupPosition;
                _currentWindow.Activated -= InvalidatePopupVisibilityOnActivated;
                _currentWindow.Deactivated -= InvalidatePopupVisibilityOnDeactivated;
                _currentWindow.StateChanged -= InvalidatePopupVisibilityOnStateChanged;
            }
        }

        /// <summary>
        /// ClearBinding also clears the local value, so the popup's IsOpen falls back to its
        /// unbound value while IsPopupOpen keeps its own value. Rebinding later reopens the popup
        /// if IsPopupOpen is still true.
        /// </summary>
        private void ClearIsPopupOpenBinding() {
            if (_popup == null) return;
            BindingOperations.ClearBinding(_popup, Popup.IsOpenProperty);
        }

        private void SetIsPopupOpenBinding() {
            if (_popup == null) return;
            // Each call creates a fresh TwoWay binding, which lets the popup write back when it
            // closes itself, so IsPopupOpen follows. The source is this control, not its
            // DataContext.
            var binding = new Binding {
                Path = new PropertyPath(nameof(IsPopupOpen)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Source = this
            };
            BindingOperations.SetBinding(_popup, Popup.IsOpenProperty, binding);
        }

        //INFO : Lévène sur le SO http://stackoverflow.com/questions/1759465/wpf-combobox-drop-down-closes-when-scrolling
        private void InvalidatePopupVisibilityOnScroll(object sender, ScrollChangedEventArgs e) {
            // If the target is hidden, the check is skipped and the binding is left as it was.
            if (_popup?.PlacementTarget == null || !_popup.PlacementTarget.IsVisible || _parentScroll == null) return;
            // The target's bounds are mapped into the ScrollViewer's coordinates and intersected
            // with its visible area, and Rect.Intersect yields Rect.Empty when they do not
            // overlap. Example: with a 300x200 viewer and a 100x30 target scrolled to y = -40, the
            // bounds run from -40 to -10, there is no overlap, and the binding is removed. At y =
            // -20 the bounds run from -20 to 10, they overlap, and the binding returns.
            if (Rect.Intersect(
                    new Rect(new Point(0, 0), _parentScroll.RenderSize),
                    PopupTarget.TransformToAncestor(_parentScroll).TransformBounds(
                        new Rect(new Point(0, 0), _popup.PlacementTarget.RenderSize))) ==
                Rect.Empty) {
                ClearIsPopupOpenBinding();
            } else {
                SetIsPopupOpenBinding();
            }
        }

        private void InvalidatePopupVisibilityOnStateChanged(object sender, EventArgs e) {
            // Restoring or maximizing the window rebinds, and minimizing removes the binding so
            // the popup is hidden along with the window.
            switch (_currentWindow.WindowState) {
                case WindowState.Normal:
                case WindowState.Maximized:
                    SetIsPopupOpenBinding();
                    break;
                case WindowState.Minimized:
                    ClearIsPopupOpenBinding();
                    break;
            }
        }

        //INFO : Necessaire car la popup peut etre affichee dans une fenetre design, en s'incrustant sur la fenetre appelante.
        private void InvalidatePopupVisibilityOnActivated(object sender, EventArgs eventArgs) {
            SetIsPopupOpenBinding();
        }

        private void InvalidatePopupVisibilityOnDeactivated(object sender, EventArgs eventArgs) {
            ClearIsPopupOpenBinding();
        }

        //INFO : Lévène sur le SO http://stackoverflow.com/questions/9564020/wpf-popups-child-window-while-trying-to-maintain-its-position-relative-to-the-p
        private void InvalidatePopupPosition(object sender, EventArgs eventArgs) {
            if (_popup == null) return;
            // Raising the offset by 1 and restoring it forces the popup to recompute its position
            // against the moved or resized target, and the final offset is unchanged.
            var horizontalOffset = _popup.HorizontalOffset;
            _popup.HorizontalOffset = horizontalOffset + 1.0;
            _popup.HorizontalOffset = horizontalOffset;
        }

        /// <summary>
        /// Computes one placement relative to the target's top-left corner; offset carries the
        /// popup's own offsets.
        /// </summary>
        private CustomPopupPlacement[] CustomPopupPlacementCallback(Size popupSize, Size targetSize, Point offset) {
            var verticalOffset = 0d;
            // Top: with this control's MinHeight at 60 and a 40-high target, the popup moves down
            // (60 - 40) / 2 = 10, and a target at least MinHeight tall gives 0. Center: a 40-high
            // target, a 100-high popup and an offset.Y of 0 give 20 - 50 = -30, which centres the
            // popup on the target. Any other alignment keeps 0.
            switch (ArrowAlignment) {
                case VerticalAlignment.Top:
                    verticalOffset = targetSize.Height >= MinHeight
                        ? 0
                        : (MinHeight - targetSize.Height) / 2;
                    break;
                case VerticalAlignment.Center:
                    verticalOffset = (targetSize.Height / 2) - (popupSize.Height / 2) - offset.Y;
                    break;
            }

            double horizontalOffset;
            // The popup sits 1 unit past the target's side. Left-to-right, a 200-wide target gives
            // 201. Right-to-left, with a 150-wide popup and an offset.X of 0, it gives -(200 + 1 +
            // 150) = -351.
            switch (FlowDirection) {
                case FlowDirection.LeftToRight:
                    horizontalOffset = targetSize.Width + 1;
                    break;
                case FlowDirection.RightToLeft:
                    horizontalOffset = -1 * (targetSize.Width + 1 + popupSize.Width - (offset.X * 2));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            var placement = new CustomPopupPlacement(
                new Point(horizontalOffset, verticalOffset),
                PopupPrimaryAxis.Horizontal);

            return new[] {placement};
        }

        /// <summary>
        /// Only IsPopupOpen is set here; the TwoWay binding carries the change to the popup.
        /// </summary>
        private void closeButton_Click(object sender, RoutedEventArgs e) {
            IsPopupOpen = false;
        }
    }
}
