/*
 * Shows the end-user license text in a screen. The constructor that takes a logger reads
 * Global.EulaFilePath as UTF-8. If reading throws, the exception is logged as a warning and
 * License stays empty, so the screen still opens. The parameterless constructor fills in
 * placeholder text.
 */
using System.IO;
using System.Text;
using Dorrimex.Core;
using Dorrimex.Framework;
using Dorrimex.Framework.Logging;
using Caliburn.Micro;
using Dorrimex.Properties;

namespace Dorrimex.ViewModels.Utilities
{
    internal sealed class EulaViewModel : Screen
    {
        public EulaViewModel()
        {
            DisplayName = Resources.About_Eula;
            License = LoremIpsum.GetText(2);
        }

        public EulaViewModel(ILogger logger)
        {
            DisplayName = Resources.About_Eula;
            // Set first so License is empty, not null, if the file read fails.
            License = string.Empty;

            try
            {
                License = File.ReadAllText(Global.EulaFilePath, Encoding.UTF8);
            }
            catch (System.Exception ex)
            {
                logger.Warn(ex, "Unable to load EULA.");
            }
        }

        public string License { get; }
    }
}
