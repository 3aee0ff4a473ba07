/*
 * ContextButton is a templated control whose toggle button drops down a ContextMenu and whose
 * check state follows that menu. Assigning Menu configures placement below the toggle, copies the
 * offsets and attaches a Closed handler, which is detached again from the previous menu.
 * OnApplyTemplate makes checking the toggle open the menu and sets the menu's PlacementTarget.
 * When the menu closes, the shared OnMenuClosed handler finds the toggle through PlacementTarget
 * and unchecks it, so the two stay in step.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Zalrevel.Controls
{
  public class ContextButton : Control
  {
    public static readonly DependencyProperty MenuProperty = DependencyProperty.Register("Menu", typeof(ContextMenu), typeof(ContextButton), new FrameworkPropertyMetadata(OnMenuChanged));
    public static readonly DependencyProperty ToggleButtonStyleProperty = DependencyProperty.Register("ToggleButtonStyle", typeof(Style), typeof(ContextButton));
    public static readonly DependencyProperty ToggleButtonContentProperty = DependencyProperty.Register("ToggleButtonContent", typeof(object), typeof(ContextButton), new PropertyMetadata(null));

    static ContextButton()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(ContextButton), new FrameworkPropertyMetadata(typeof(ContextButton)));
    }

    /// <summary>
    /// This is 0 when SystemParameters.MenuDropAlignment is true and -3 otherwise. It is copied
    /// into the menu only when Menu is assigned.
    /// </summary>
    public double MenuHorizontalOffset { get; set; } = SystemParameters.MenuDropAlignment ? 0 : -3;

    public double MenuVerticalOffset { get; set; }

    public ContextMenu Menu
    {
      get => (ContextMenu)GetValue(MenuProperty);
      set => SetValue(MenuProperty, value);
    }

    public Style ToggleButtonStyle
    {
      get => (Style)GetValue(ToggleButtonStyleProperty);
      set => SetValue(ToggleButtonStyleProperty, value);
    }

    public object ToggleButtonContent
    {
      get => GetValue(ToggleButtonContentProperty);
      set => SetValue(ToggleButtonContentProperty, value);
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      var toggleButton = GetTemplateChild("PART_ToggleButton") as ToggleButton;
      if (toggleButton != null)
        toggleButton.Click += (sender, args) => {
          // Only a click that leaves the toggle checked opens the menu. A click that unchecks it
          // does not change IsOpen.
          if (toggleButton.IsChecked == true && Menu != null)
            Menu.IsOpen = true;
        };
  
      // PlacementTarget is set here and when Menu changes, and OnMenuClosed reaches the toggle
      // only through this target.
      if (Menu != null)
        Menu.PlacementTarget = toggleButton;
    }

    /// <summary>
    /// If Menu is set before the template is applied, GetTemplateChild finds no toggle yet and
    /// PlacementTarget becomes null. OnApplyTemplate fills it in later.
    /// </summary>
    private static void OnMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (e.NewValue is ContextMenu menu && d is ContextButton button)
      {
        menu.Placement = PlacementMode.Bottom;
        // The offsets are copied at assignment time, so changing MenuHorizontalOffset or
        // MenuVerticalOffset afterwards does not affect a menu that is already assigned.
        menu.HorizontalOffset = button.MenuHorizontalOffset;
        menu.VerticalOffset = button.MenuVerticalOffset;
        menu.PlacementTarget = button.GetTemplateChild("PART_ToggleButton") as ToggleButton;
        menu.Closed += OnMenuClosed;
      }
      if (e.OldValue is ContextMenu oldValue)
      {
        // Clearing or replacing Menu detaches the Closed handler from the previous menu.
        oldValue.Closed -= OnMenuClosed;
      }
    }

    /// <summary>
    /// This handler is static and shared by every ContextButton. It finds its toggle only through
    /// the closing menu's PlacementTarget and does nothing if that target is not a ToggleButton.
    /// </summary>
    private static void OnMenuClosed(object sender, RoutedEventArgs e)
    {
      if (sender is ContextMenu menu && menu.PlacementTarget is ToggleButton toggleButton)
        toggleButton.IsChecked = false;
    }
  }
}
