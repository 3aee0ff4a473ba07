/*
 * A content control with no members of its own; its whole look comes from a default style keyed to
 * its type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dorrimex.Controls
{
    public class Footer : ContentControl
    {
        static Footer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Footer),
                new FrameworkPropertyMetadata(typeof(Footer)));
        }
    }
}
