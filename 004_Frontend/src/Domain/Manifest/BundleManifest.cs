using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Frontend.Domain.Manifest
{
    /// <summary>
    /// A package of the bundle.
    /// </summary>
    public class BundlePackage
    {
        /// <summary>The package's id.</summary>
        public string Package { get; set; }

        public string DisplayName { get; set; }

        public PackageState State { get; set; }
    }

    /// <summary>
    /// The bundle's packages, as the bootstrapper application data file that Burn puts beside the
    /// application lists them.
    /// </summary>
    public class BundleManifest
    {
        public const string DataFileName = "BootstrapperApplicationData.xml";

        private static readonly XNamespace DataNamespace = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";

        public BundleManifest(IEnumerable<BundlePackage> packages)
        {
            Packages = packages.ToList();
        }

        public IList<BundlePackage> Packages { get; private set; }

        /// <summary>
        /// Reads the data file beside this assembly.
        /// </summary>
        public static BundleManifest Load()
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(BundleManifest).Assembly.Location), DataFileName);
            return new BundleManifest(XDocument.Load(path).Root.Elements(DataNamespace + "WixPackageProperties").Select(element => new BundlePackage
            {
                Package = (string)element.Attribute("Package"),
                DisplayName = (string)element.Attribute("DisplayName"),
                State = PackageState.Unknown
            }));
        }
    }
}
