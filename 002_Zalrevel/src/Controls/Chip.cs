/*
 * Chip is a templated content control that shows its content together with an optional close
 * button and an optional "more" button. OnApplyTemplate finds the PART_CloseButton and
 * PART_MoreButton elements in the template, gives each one its tooltip, and turns their clicks
 * into the CloseClick and MoreClick events. When a MoreMenu is set, the "more" button opens that
 * menu instead of raising MoreClick. On each Loaded, the menu is placed below the chip and its
 * Opened and Closed events are hooked so that the read-only IsMoreMenuOpen property follows the
 * menu's state. The brush, corner, style and visibility properties carry no logic here and are
 * registered without defaults, so they only take effect through the control's style and template.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Zalrevel.Controls
{
  public class Chip : ContentControl
  {
    /// <summary>
    /// No metadata is passed to any of these registrations, so brushes and styles default to null,
    /// the CornerRadius to zero and the bool flags to false until a style or a caller sets them.
    /// </summary>
    public static readonly DependencyProperty NormalForegroundProperty = DependencyProperty.Register("NormalForeground", typeof(Brush), typeof(Chip));
    public static readonly DependencyProperty NormalBackgroundProperty = DependencyProperty.Register("NormalBackground", typeof(Brush), typeof(Chip));
    public static readonly DependencyProperty HoverForegroundProperty = DependencyProperty.Register("HoverForeground", typeof(Brush), typeof(Chip));
    public static readonly DependencyProperty HoverBackgroundProperty = DependencyProperty.Register("HoverBackground", typeof(Brush), typeof(Chip));
    public static readonly DependencyProperty SelectedForegroundProperty = DependencyProperty.Register("SelectedForeground", typeof(Brush), typeof(Chip));
    public static readonly DependencyProperty SelectedBackgroundProperty = DependencyProperty.Register("SelectedBackground", typeof(Brush), typeof(Chip));
    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(Chip));
    public static readonly DependencyProperty MoreMenuProperty = DependencyProperty.Register("MoreMenu", typeof(ContextMenu), typeof(Chip));
    public static readonly DependencyProperty CloseButtonToolTipProperty = DependencyProperty.Register("CloseButtonToolTip", typeof(string), typeof(Chip));
    public static readonly DependencyProperty MoreButtonToolTipProperty = DependencyProperty.Register("MoreButtonToolTip", typeof(string), typeof(Chip));
    public static readonly DependencyProperty IsCloseButtonVisibleProperty = DependencyProperty.Register("IsCloseButtonVisible", typeof(bool), typeof(Chip));
    public static readonly DependencyProperty CloseButtonStyleProperty = DependencyProperty.Register("CloseButtonStyle", typeof(Style), typeof(Chip));
    public static readonly DependencyProperty IsMoreButtonVisibleProperty = DependencyProperty.Register("IsMoreButtonVisible", typeof(bool), typeof(Chip));
    public static readonly DependencyProperty MoreButtonStyleProperty = DependencyProperty.Register("MoreButtonStyle", typeof(Style), typeof(Chip));
    public static readonly DependencyProperty IsButtonsVisibleOnMouseOverOnlyProperty = DependencyProperty.Register("IsButtonsVisibleOnMouseOverOnly", typeof(bool), typeof(Chip));
    public static readonly DependencyProperty ShowSelectionTagProperty = DependencyProperty.Register("ShowSelectionTag", typeof(bool), typeof(Chip));

    /// <summary>
    /// The key stays private so that only MoreMenuOpened and MoreMenuClosed can write
    /// IsMoreMenuOpen. Other code can read the property but cannot set it.
    /// </summary>
    private static readonly DependencyPropertyKey IsMoreMenuOpenPropertyKey = DependencyProperty.RegisterReadOnly("IsMoreMenuOpen", typeof(bool), typeof(Chip), new PropertyMetadata());
    /// <summary>
    /// This public identifier lets templates and triggers read the menu state, for example to keep
    /// the "more" button highlighted while the menu is open.
    /// </summary>
    public static DependencyProperty IsMoreMenuOpenProperty = IsMoreMenuOpenPropertyKey.DependencyProperty;

    static Chip()
    {
      // Points the default style lookup at Chip, so the look comes from a theme style keyed on
      // this type.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(Chip), new FrameworkPropertyMetadata(typeof(Chip)));
    }

    public Chip()
    {
      // The menu is configured from whatever MoreMenu holds when Loaded fires, and the two offsets
      // are copied at that moment. A Chip with no MoreMenu at load time is left unchanged.
      Loaded +=
        delegate
        {
          if (MoreMenu == null)
            return;

          // Anchoring the menu to the chip with Bottom placement makes it drop down under the
          // whole chip rather than at the mouse pointer.
          MoreMenu.PlacementTarget = this;
          MoreMenu.Placement = PlacementMode.Bottom;
          MoreMenu.HorizontalOffset = MenuHorizontalOffset;
          MoreMenu.VerticalOffset = MenuVerticalOffset;
          // Removed first so that loading again does not add them twice.
          MoreMenu.Opened -= MoreMenuOpened;
          MoreMenu.Closed -= MoreMenuClosed;
          MoreMenu.Opened += MoreMenuOpened;
          MoreMenu.Closed += MoreMenuClosed;
        };
    }

    private void MoreMenuOpened(object o, RoutedEventArgs args) => IsMoreMenuOpen = true;

    private void MoreMenuClosed(object o, RoutedEventArgs args) => IsMoreMenuOpen = false;

    /// <summary>
    /// When SystemParameters.MenuDropAlignment is false, the menu is shifted 4 units to the left.
    /// When it is true, no shift is applied. The value is only read when Loaded fires.
    /// </summary>
    public double MenuHorizontalOffset { get; set; } = SystemParameters.MenuDropAlignment ? 0 : -4;

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // Both template parts are optional, and a template without one simply skips that wiring. The
      // tooltip is copied once, so a later change to CloseButtonToolTip only reaches the button
      // after the template is applied again.
      if (GetTemplateChild("PART_CloseButton") is ButtonBase closeButton)
      {
        closeButton.ToolTip = CloseButtonToolTip;
        closeButton.Click += (sender, args) => OnCloseClick(args);
      }

      if (GetTemplateChild("PART_MoreButton") is ButtonBase moreButton)
      {
        moreButton.ToolTip = MoreButtonToolTip;
        moreButton.Click +=
          (sender, args) =>
          {
            // MoreClick is raised only when no MoreMenu is set. With a menu, the click just opens
            // it, and IsMoreMenuOpen then changes through the Opened handler.
            if (MoreMenu == null)
              OnMoreClick(args);
            else
              MoreMenu.IsOpen = true;
          };
      }
    }

    /// <summary>
    /// Both are plain CLR events that receive the button's Click arguments, raised through
    /// OnCloseClick and OnMoreClick with the chip as sender.
    /// </summary>
    public event RoutedEventHandler CloseClick;
    public event RoutedEventHandler MoreClick;

    /// <summary>
    /// The vertical offset defaults to 0 and, like the horizontal offset, is only copied into the
    /// menu when Loaded fires.
    /// </summary>
    public double MenuVerticalOffset { get; set; }

    public bool IsMoreMenuOpen
    {
      get => (bool)GetValue(IsMoreMenuOpenProperty);
      private set => SetValue(IsMoreMenuOpenPropertyKey, value);
    }

    public Brush NormalForeground
    {
      get => (Brush)GetValue(NormalForegroundProperty);
      set => SetValue(NormalForegroundProperty, value);
    }

    public Brush NormalBackground
    {
      get => (Brush)GetValue(NormalBackgroundProperty);
      set => SetValue(NormalBackgroundProperty, value);
    }

    public Brush SelectedForeground
    {
      get => (Brush)GetValue(SelectedForegroundProperty);
      set => SetValue(SelectedForegroundProperty, value);
    }

    public Brush SelectedBackground
    {
      get => (Brush)GetValue(SelectedBackgroundProperty);
      set => SetValue(SelectedBackgroundProperty, value);
    }

    public Brush HoverForeground
    {
      get => (Brush)GetValue(HoverForegroundProperty);
      set => SetValue(HoverForegroundProperty, value);
    }

    public Brush HoverBackground
    {
      get => (Brush)GetValue(HoverBackgroundProperty);
      set => SetValue(HoverBackgroundProperty, value);
    }

    public CornerRadius CornerRadius
    {
      get => (CornerRadius)GetValue(CornerRadiusProperty);
      set => SetValue(CornerRadiusProperty, value);
    }

    public ContextMenu MoreMenu
    {
      get => (ContextMenu)GetValue(MoreMenuProperty);
      set => SetValue(MoreMenuProperty, value);
    }

    public string CloseButtonToolTip
    {
      get => (string)GetValue(CloseButtonToolTipProperty);
      set => SetValue(CloseButtonToolTipProperty, value);
    }

    public string MoreButtonToolTip
    {
      get => (string)GetValue(MoreButtonToolTipProperty);
      set => SetValue(MoreButtonToolTipProperty, value);
    }

    public bool IsCloseButtonVisible
    {
      get => (bool)GetValue(IsCloseButtonVisibleProperty);
      set => SetValue(IsCloseButtonVisibleProperty, value);
    }

    public bool IsMoreButtonVisible
    {
      get => (bool)GetValue(IsMoreButtonVisibleProperty);
      set => SetValue(IsMoreButtonVisibleProperty, value);
    }

    public bool IsButtonsVisibleOnMouseOverOnly
    {
      get => (bool)GetValue(IsButtonsVisibleOnMouseOverOnlyProperty);
      set => SetValue(IsButtonsVisibleOnMouseOverOnlyProperty, value);
    }

    public bool ShowSelectionTag
    {
      get => (bool)GetValue(ShowSelectionTagProperty);
      set => SetValue(ShowSelectionTagProperty, value);
    }

    public Style CloseButtonStyle
    {
      get => (Style)GetValue(CloseButtonStyleProperty);
      set => SetValue(CloseButtonStyleProperty, value);
    }

    public Style MoreButtonStyle
    {
      get => (Style)GetValue(MoreButtonStyleProperty);
      set => SetValue(MoreButtonStyleProperty, value);
    }

    /// <summary>
    /// Derived controls can override this to react to the close click. Calling the base method is
    /// what raises CloseClick for subscribers.
    /// </summary>
    protected virtual void OnCloseClick(RoutedEventArgs e)
    {
      CloseClick?.Invoke(this, e);
    }

    /// <summary>
    /// Only reached when MoreMenu is null, because the "more" button opens the menu instead when
    /// one is set.
    /// </summary>
    protected virtual void OnMoreClick(RoutedEventArgs e)
    {
      MoreClick?.Invoke(this, e);
    }
  }
}
