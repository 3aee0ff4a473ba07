/*
 * Empty screen; LicenseViewModel checks for this type to choose its logo brush and hide the
 * edition.
 */
using Caliburn.Micro;

namespace Dorrimex.ViewModels.About.License
{
    internal sealed class CongratsViewModel : Screen { }
}
