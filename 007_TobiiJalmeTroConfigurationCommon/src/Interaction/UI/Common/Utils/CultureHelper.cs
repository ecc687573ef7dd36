using System.Globalization;
using System.Windows;

namespace Tobii.JalmeTro.Interaction.UI.Common.Utils
{
    public static class CultureHelper
    {
        /// <summary>
        /// Right to left for the cultures that write so, left to right for the others.
        /// </summary>
        public static FlowDirection GetTextFlowDirectionForCulture(string cultureName)
        {
            return new CultureInfo(cultureName).TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }
    }
}
