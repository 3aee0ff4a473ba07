/*
 * A ContentControl subclass with no members of its own.
 */
using System.Windows.Controls;

namespace Zalrevel.Controls {
    public class PopupDecorator : ContentControl {
    }
}
