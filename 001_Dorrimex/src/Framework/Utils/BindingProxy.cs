/*
 * A Freezable that holds one bindable Data property of any type, null by default.
 */
using System.Windows;

namespace Dorrimex.Framework.Utils
{
    public class BindingProxy : Freezable
    {
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));

        protected override Freezable CreateInstanceCore()
        {
            // Freezable requires this factory to create new instances, for example when cloning.
            return new BindingProxy();
        }

        public object Data
        {
            get { return this.GetValue(DataProperty); }
            set { this.SetValue(DataProperty, value); }
        }
    }
}
