/*
 * HeaderedMenuItem is a behavior-free control that holds a header string, a description string and
 * a flag for emphasizing the header, all as dependency properties that a theme template can bind
 * to. Its appearance comes entirely from the default style keyed on this type, which the static
 * constructor selects. None of the properties registers a default or a change callback, so they
 * start as null, null and false.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zalrevel.Controls
{
  public class HeaderedMenuItem : Control
  {
    public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(HeaderedMenuItem));
    public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(HeaderedMenuItem));
    public static readonly DependencyProperty EmphasizeHeaderProperty = DependencyProperty.Register("EmphasizeHeader", typeof(bool), typeof(HeaderedMenuItem));

    static HeaderedMenuItem()
    {
      // Overrides the default style key so the theme style written for HeaderedMenuItem is used
      // instead of a style for the base Control.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(HeaderedMenuItem), new FrameworkPropertyMetadata(typeof(HeaderedMenuItem)));
    }

    public string Header
    {
      get => (string)GetValue(HeaderProperty);
      set => SetValue(HeaderProperty, value);
    }

    public string Description
    {
      get => (string)GetValue(DescriptionProperty);
      set => SetValue(DescriptionProperty, value);
    }

    public bool EmphasizeHeader
    {
      get => (bool)GetValue(EmphasizeHeaderProperty);
      set => SetValue(EmphasizeHeaderProperty, value);
    }
  }
}
