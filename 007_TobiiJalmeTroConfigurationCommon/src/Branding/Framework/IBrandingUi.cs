using System.Collections.Generic;
using System.Windows;

namespace Tobii.JalmeTro.Branding.Framework
{
    /// <summary>
    /// The look of a brand: the resource dictionaries of its skin.
    /// </summary>
    public interface IBrandingUi
    {
        IEnumerable<ResourceDictionary> GetSkinResourceDictionaries();
    }
}
