/*
 * Identifiers for outside destinations: the app's web pages, social channels, release pages,
 * donation options, feedback email and issue tracker.
 */
namespace Dorrimex.Enums
{
    internal enum ExternalLinks
    {
        AppWebsite,

        AppWebEula,

        AppWebPrivacy,

        AppWebUpgrade,

        AppWebRestoreKey,

        AppWebSubscriptionDetails,

        AppLocalizationGuide,

        AppFacebook,

        AppTelegram,

        AppTwitter,

        AppVk,

        AppGitHubReleases,

        AppGitHubChangelog,

        DonatePayPalUsd,

        DonatePayPalEur,

        DonatePayPalRur,

        FeedbackEmail,

        Issues,
    }
}
