using Tobii.Bundle.Frontend.UI.Common.Localization;

namespace Frontend.Helpers
{
    public static class SupportLinkHelper
    {
        /// <summary>
        /// The address of the support page, in the language of the user interface.
        /// </summary>
        public static string GetSupportLink()
        {
            return LanguageResources.General_Link_Support;
        }
    }
}
