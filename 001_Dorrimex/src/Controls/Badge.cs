/*
 * Defines badge buttons whose look comes from the theme style keyed by their own type; the
 * license-lock variant opens an upgrade dialog when clicked.
 */
namespace Dorrimex.Controls
{
	using System.Windows;
	using System.Windows.Controls.Primitives;
	using Dorrimex.ViewModels.Utilities;
	using Caliburn.Micro;

	public class Badge : ButtonBase
	{
		static Badge()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(Badge), new FrameworkPropertyMetadata(typeof(Badge)));
		}
	}

	public class LicenseLockBadge : Badge
	{
		static LicenseLockBadge()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(LicenseLockBadge), new FrameworkPropertyMetadata(typeof(LicenseLockBadge)));
		}

		public LicenseLockBadge()
		{
			// Both services are resolved through IoC on each click, and ShowDialog shows the
			// upgrade view model as a modal dialog.
			Click += (sender, args) =>
			{
				var windowManager = IoC.Get<IWindowManager>();
				var upgradeViewModel = IoC.Get<UpgradeViewModel>();
				windowManager.ShowDialog(upgradeViewModel);
			};
		}
	}
}
