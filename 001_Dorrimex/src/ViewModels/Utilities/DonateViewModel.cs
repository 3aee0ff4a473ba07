using Dorrimex.Properties;
using Caliburn.Micro;

namespace Dorrimex.ViewModels.Utilities
{
    internal sealed class DonateViewModel : Screen
    {
        public DonateViewModel() {
            
            this.DisplayName = Resources.Donate_Title;
        }
    }
}
