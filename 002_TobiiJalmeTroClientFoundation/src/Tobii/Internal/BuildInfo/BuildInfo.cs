/*
 * Holds build metadata as string constants, with properties that join the version parts into
 * dotted strings. Formatting uses the invariant culture, so the output does not change with the
 * locale.
 */
using System;
using System.Globalization;

namespace Tobii.Internal.BuildInfo
{
    internal static class VersionInfo
    {
        public const string Major = "1";
        public const string Minor = "15";
        public const string Release = "0";
        public const string Build = "7180";
        public const string Prefix = "";
        public const string Postfix = "";
        public const string BuildDate = "2016-10-17";
        public const string BuildTime = "12:54";
        public const string RevisionNumber = "577110084e8ce42d939c516d0180a4ee99fd94f8";
        public const string ChangeList = "577110084e8ce42d939c516d0180a4ee99fd94f8";
        public const string Platform = "Win32";
        public const string Configuration = "Release";
        public const string DeveloperBuildRevision = "65534";
        public const string BuildName = "1.15.0.7180";

        public static string BuildNumber
        {
            // With the constants shown this gives "1.15.0"; AssemblyVersion and Version return the
            // same value, without Build.
            get { return String.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Release); }
        }

        public static string AssemblyVersion
        {
            get { return BuildNumber;  }
        }

        public static string FullBuildNumber
        {
            // Appends Build, giving "1.15.0.7180", which matches BuildName.
            get { return String.Format(CultureInfo.InvariantCulture, "{0}.{1}", BuildNumber, Build); }
        }

        public static Boolean IsDeveloperBuild
        {
            // Compares the Build string with DeveloperBuildRevision; with the constants shown they
            // differ, so this is false.
            get { return Build.Equals(DeveloperBuildRevision); }
        }

        public static String Version
        {
            get { return BuildNumber; }
        }
    }

    internal static class CompanyInfo
    {
        public const string Company = "Tobii AB";
        public const string CopyrightRange = "2010-2013";

        public static string Copyright
        {
            get { return String.Format(CultureInfo.InvariantCulture, "Copyright {0} {1}", Company, CopyrightRange); }
        }
    }
}
