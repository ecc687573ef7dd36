/*
 * Holds build identification as string constants and derives version strings from them.
 * BuildNumber joins Major, Minor and Release, AssemblyVersion and Version both return it
 * unchanged, and FullBuildNumber appends Build to it. All formatting uses invariant culture, so
 * the output does not vary with the current locale.
 */
namespace Tobii.Internal.BuildInfo
{
    using System;
    using System.Globalization;

    internal static class VersionInfo
    {
        public const string Major = "4";
        public const string Minor = "1";
        public const string Release = "0";
        public const string Build = "646";
        public const string Prefix = "";
        public const string Postfix = "";
        public const string BuildDate = "2016-10-11";
        public const string BuildTime = "19:05";
        public const string RevisionNumber = "19fbd2b31ea3c0c71c86aeb655645310739e0def";
        public const string ChangeList = "19fbd2b31ea3c0c71c86aeb655645310739e0def";

        public const string Platform = "x86";
        public const string Configuration = "Release";
        public const string DeveloperBuildRevision = "65534";
        public const string BuildName = "4.1.0.646";

        /// <summary>
        /// With Major 4, Minor 1 and Release 0 this yields "4.1.0"; Build is left out.
        /// </summary>
        public static string BuildNumber
        {
            get
            {
                return string.Format(
                    CultureInfo.InvariantCulture, 
                    "{0}.{1}.{2}", 
                    Major, 
                    Minor, 
                    Release);
            }
        }

        public static string AssemblyVersion
        {
            get
            {
                return VersionInfo.BuildNumber;
            }
        }
        
        public static string FullBuildNumber
        {
            get
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", VersionInfo.BuildNumber, VersionInfo.Build);
            }
        }

        public static bool IsDeveloperBuild
        {
            get
            {
                // Ordinal string comparison of Build with DeveloperBuildRevision; "646" against
                // "65534" gives false.
                return Build.Equals(VersionInfo.DeveloperBuildRevision);
            }
        }

        public static string Version
        {
            get
            {
                return VersionInfo.BuildNumber;
            }
        }
    }
}
