using System;
using System.Globalization;
using System.Reflection;

[assembly: AssemblyVersion(Tobii.Internal.BuildInfo.VersionInfo.BuildName)]
[assembly: AssemblyFileVersion(Tobii.Internal.BuildInfo.VersionInfo.BuildName)]
[assembly: AssemblyInformationalVersion(Tobii.Internal.BuildInfo.VersionInfo.BuildName)]


namespace Tobii.Internal.BuildInfo
{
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
   
        public static string BuildNumber => string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Release);

        public static string AssemblyVersion => BuildNumber;

        public static string FullBuildNumber => string.Format(CultureInfo.InvariantCulture, "{0}.{1}", BuildNumber, Build);

        /// <summary>
        /// Compares the two strings, so with Build 646 and DeveloperBuildRevision 65534 this is
        /// false.
        /// </summary>
        public static bool IsDeveloperBuild => Build.Equals(DeveloperBuildRevision);

        public static string Version => BuildNumber;
    }

    internal static class CompanyInfo
    {
        public const string Company = "Tobii AB";
        public const string CopyrightRange = "2010-2013";
        /// <summary>
        /// Built on each read from the two constants above.
        /// </summary>
        public static string Copyright => $"Copyright {Company} {CopyrightRange}";
    }
}
