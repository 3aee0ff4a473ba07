/*
 * Drives the side pane's width bounds and current width from IsPaneOpen, and grows or shrinks the
 * host window to make room for it. ActualPaneWidth remembers the last positive absolute width in
 * _varPaneWidth, so reopening restores that width and closing shrinks the window by the same
 * amount. The window is centered only when the settings ask for it and a width change was
 * recorded.
 */
using System.Windows;
using Dorrimex.Framework.Extensions;
using Dorrimex.ViewModels.Content;

namespace Dorrimex.ViewModels
{
    #region ContentViewModel

    internal sealed partial class ContentViewModel
    {
        #region Properties

        private bool _isPaneOpen;
        public bool IsPaneOpen
        {
            get => _isPaneOpen;
            set
            {
                if (value == _isPaneOpen)
                {
                    return;
                }

                // Resolved before any state changes, so a view that is not a Window throws and
                // leaves the pane flag untouched.
                var wnd = (GetView() as Window) ?? throw new System.ArgumentNullException("wnd");

                _isPaneOpen = value;
                NotifyOfPropertyChange(nameof(IsPaneOpen));

                if (value)
                {
                    MinPaneWidth = DefaultMinPaneWidth;
                    MaxPaneWidth = DefaultMaxPaneWidth;
                    // A stored width below 1 means none was recorded yet, so the default 300 is
                    // used; e.g. the first open gives 300, and a later open after the user dragged
                    // the pane to 350 gives 350.
                    ActualPaneWidth = _varPaneWidth < 1d
                        ? new GridLength(DefaultVarPaneWidth)
                        : new GridLength(_varPaneWidth);
                    // The returned flag decides below whether closing shrinks the window back and
                    // whether to center it.
                    _isWndWidthChanged = wnd.TryChangeWindowWidthFor(ActualPaneWidth.Value);
                }
                else
                {
                    MaxPaneWidth = 0;
                    MinPaneWidth = 0;
                    // Zero is not a positive absolute width, so _varPaneWidth keeps the last open
                    // width for the next open and for the shrink below.
                    ActualPaneWidth = new GridLength(0);
                    if (_isWndWidthChanged)
                    {
                        // Shrinks by the remembered width, e.g. -300 after opening at 300; the
                        // result replaces the flag.
                        _isWndWidthChanged = wnd.TryChangeWindowWidthFor(-_varPaneWidth);
                    }
                }

                if (_settings.CenterWindowWhenOpeningPane && _isWndWidthChanged)
                {
                    wnd.CenterWindowOnScreen(true, _settings.AnimateWindowCentering);
                }
            }
        }

        private double _minPaneWidth;
        private const double DefaultMinPaneWidth = 280;
        public double MinPaneWidth
        {
            get => _minPaneWidth;
            private set
            {
                if (value.Equals(_minPaneWidth))
                {
                    return;
                }
                _minPaneWidth = value;
                NotifyOfPropertyChange(nameof(MinPaneWidth));
            }
        }

        private double _maxPaneWidth;
        private const double DefaultMaxPaneWidth = 400;
        public double MaxPaneWidth
        {
            get => _maxPaneWidth;
            private set
            {
                if (value.Equals(_maxPaneWidth))
                {
                    return;
                }
                _maxPaneWidth = value;
                NotifyOfPropertyChange(nameof(MaxPaneWidth));
            }
        }

        private const double DefaultVarPaneWidth = 300;
        private double _varPaneWidth;

        private GridLength _actualPaneWidth = new GridLength(0);
        public GridLength ActualPaneWidth
        {
            get => _actualPaneWidth;
            set
            {
                if (value.Equals(_actualPaneWidth))
                {
                    return;
                }
                _actualPaneWidth = value;
                NotifyOfPropertyChange(nameof(ActualPaneWidth));

                if (value.IsAbsolute && value.Value > 0)
                {
                    _varPaneWidth = value.Value;
                }
            }
        }

        private bool _isWndWidthChanged;

        #endregion
    }

    #endregion
}
