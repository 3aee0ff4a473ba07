/*
 * Opens external links with whatever the system uses to handle them. The enum overload maps each
 * ExternalLinks value to a fixed URI string and passes it to the string overload, which logs the
 * URI, parses it and starts it with Process.Start. Both overloads return false instead of
 * throwing. An enum value with no mapping is logged as an error, and a string that isn't an
 * absolute URI or can't be launched is logged with its exception.
 */
using System;
using System.Diagnostics;
using Dorrimex.Enums;
using Dorrimex.Framework.Logging;
using Caliburn.Micro;

namespace Dorrimex.Framework
{
    /// <summary>
    /// Provides static methods to work with web sources.
    /// </summary>
    internal sealed class WebHelper
    {
        /// <summary>
        /// Opens the application or product external link in web browser.
        /// </summary>
        /// <param name="externalLink">External link to be opened</param>
        public static bool OpenHyperlink(ExternalLinks externalLink)
        {
            // Every case returns directly. A new ExternalLinks value added without a case here
            // falls to the default branch and a logged error, not a compile error.
            switch (externalLink)
            {
                case ExternalLinks.AppWebsite:
                    return OpenHyperlink("https://www.product.example");
                case ExternalLinks.AppWebEula:
                    return OpenHyperlink("https://www.product.example/eula");
                case ExternalLinks.AppWebPrivacy:
                    return OpenHyperlink("https://www.product.example/privacy");
                case ExternalLinks.AppWebUpgrade:
                    return OpenHyperlink("https://www.product.example/pricing");
                case ExternalLinks.AppFacebook:
                    return OpenHyperlink("https://facebook.com/exampleproduct");
                case ExternalLinks.AppTelegram:
                    return OpenHyperlink("https://t.me/exampleproduct");
                case ExternalLinks.AppTwitter:
                    return OpenHyperlink("https://twitter.com/exampleproduct");
                case ExternalLinks.AppVk:
                    return OpenHyperlink("https://vk.com/exampleproduct");
                case ExternalLinks.AppGitHubReleases:
                    return OpenHyperlink("https://github.com/example-vendor/example-product/releases");
                case ExternalLinks.AppGitHubChangelog:
                    return OpenHyperlink("https://github.com/example-vendor/example-product/blob/master/CHANGELOG.md");
                // The three donation entries differ only in the button identifier in the query
                // string, one per currency.
                case ExternalLinks.DonatePayPalUsd:
                    return OpenHyperlink("https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=PAYPAL_BUTTON_ID_USD");
                case ExternalLinks.DonatePayPalEur:
                    return OpenHyperlink("https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=PAYPAL_BUTTON_ID_EUR");
                case ExternalLinks.DonatePayPalRur:
                    return OpenHyperlink("https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=PAYPAL_BUTTON_ID_RUR");
                // A mailto URI goes through the same path as the web links. Opening it depends on
                // the system having a handler for that scheme, and any failure comes back as
                // false.
                case ExternalLinks.FeedbackEmail:
                    return OpenHyperlink("mailto:support@vendor.example");
                case ExternalLinks.Issues:
                    return OpenHyperlink("https://github.com/example-vendor/example-product/issues");
                // Restoring a key and viewing subscription details open the same account page.
                case ExternalLinks.AppWebRestoreKey:
                    return OpenHyperlink("https://store.vendor.example/account");
                case ExternalLinks.AppWebSubscriptionDetails:
                    return OpenHyperlink("https://store.vendor.example/account");
                case ExternalLinks.AppLocalizationGuide:
                    return OpenHyperlink("https://github.com/example-vendor/example-product/blob/master/LOCALIZATION.md");
                // Reached for any value with no case, including numbers cast to the enum that
                // aren't defined in it.
                default:
                    IoC.Get<ILogger>().Error($"Method for opening \"{externalLink}\" external link doesn't exist.");
                    return false;
            }
        }

        /// <summary>
        /// Opens the specified URI in web browser.
        /// </summary>
        /// <param name="uriString">URI to be opened</param>
        public static bool OpenHyperlink(string uriString)
        {
            var logger = IoC.Get<ILogger>();
            // The URI is logged before the attempt, so it appears in the log even when opening
            // fails.
            logger.Info($"Opening external URI: {uriString}");
            
            try
            {
                // A relative or malformed string throws UriFormatException here and is handled by
                // the catch below. AbsoluteUri passes on the parsed, normalized form.
                var uri = new Uri(uriString);

                Process.Start(uri.AbsoluteUri);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Unable to open URI.");
                return false;
            }
        }
    }
}
