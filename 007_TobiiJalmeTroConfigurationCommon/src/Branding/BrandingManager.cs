using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using Tobii.JalmeTro.Branding.Framework;

namespace Tobii.JalmeTro.Branding
{
    /// <summary>
    /// Finds the installed skin: the resource dictionaries (*.xaml) in the folder Skin beside the
    /// program.
    /// </summary>
    public class BrandingManager
    {
        private static readonly string SkinFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Skin");

        /// <summary>
        /// The installed skin, or null where no skin is installed.
        /// </summary>
        public IBrandingUi BrandingUi
        {
            get { return Directory.Exists(SkinFolder) ? new FolderBrandingUi(SkinFolder) : null; }
        }

        private class FolderBrandingUi : IBrandingUi
        {
            private readonly string _folder;

            public FolderBrandingUi(string folder)
            {
                _folder = folder;
            }

            public IEnumerable<ResourceDictionary> GetSkinResourceDictionaries()
            {
                return Directory.GetFiles(_folder, "*.xaml").OrderBy(path => path).Select(path =>
                {
                    using (var stream = File.OpenRead(path))
                    {
                        return (ResourceDictionary)XamlReader.Load(stream);
                    }
                }).ToList();
            }
        }
    }
}
