/*
 * Defines two enumeration values, ids 0 and 1 with localized display names, that the feedback
 * screen uses to choose between listing existing cultures and listing available cultures.
 */
using Dorrimex.Framework;
using Dorrimex.Properties;

namespace Dorrimex.ViewModels.Utilities
{
    public class CultureSelection : Enumeration
    {
        /// <summary>
        /// Public parameterless constructor alongside the private one that builds the two static
        /// values.
        /// </summary>
        public CultureSelection() { }

        private CultureSelection(int id, string displayName)
            : base(id, displayName)
        {
        }

        // ***********************

        public static CultureSelection ExistingCulture = new CultureSelection(0, Resources.Feedback_TranslationReport_Title_p2_Existing);
        public static CultureSelection NewCulture = new CultureSelection(1, Resources.Feedback_TranslationReport_Title_p2_New);
    }
}
