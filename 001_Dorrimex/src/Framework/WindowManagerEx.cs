/*
 * Shows modal dialogs while dimming their owner window. When the owner's template contains an
 * element named "AdornerDecorator", a DimAdorner covers that decorator's child while the dialog is
 * open and is removed afterwards; otherwise the dialog is shown plainly.
 */
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;

namespace Dorrimex.Framework
{
    /// <summary>
    /// Extends <see cref="WindowManager"/> with additional actions.
    /// </summary>
    /// <seealso cref="Caliburn.Micro.WindowManager" />
    internal class WindowManagerEx : WindowManager
    {
        public override bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            Window window = CreateWindow(rootModel, true, context, settings);
            if (window.Owner == null)
                return window.ShowDialog();

            var adornerDecorator = (System.Windows.Documents.AdornerDecorator)window.Owner.Template.FindName("AdornerDecorator", window.Owner);
            if (adornerDecorator == null)
                return window.ShowDialog();

            var dimAdorner = new DimAdorner(adornerDecorator.Child);
            adornerDecorator.AdornerLayer.Add(dimAdorner);

            // ShowDialog blocks until the dialog closes, so the dimming lasts exactly as long as
            // the dialog is open.
            var dialogResult = window.ShowDialog();
            adornerDecorator.AdornerLayer.Remove(dimAdorner);

            return dialogResult;
        }
    }
}
