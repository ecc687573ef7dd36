/*
 * Holds build identification as string constants and derives dotted version strings from them with
 * invariant formatting. AssemblyVersion and Version both return the same three-part number,
 * FullBuildNumber appends the build field, and IsDeveloperBuild compares the build field against a
 * reserved revision.
 */
namespace Tobii.Internal.BuildInfo
{
	using System.Globalization;
	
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
			get
			{
				// Joins Major, Minor and Release, so the present constants give "1.15.0".
				return string.Format(
							 CultureInfo.InvariantCulture,
							 "{0}.{1}.{2}",
							 Major,
							 Minor,
							 Release
							 );
			}
		}

		public static string AssemblyVersion
		{
			get
			{
				return BuildNumber;
			}
		}

		public static string FullBuildNumber
		{
			get
			{
				// Appends Build to BuildNumber, giving "1.15.0.7180" with the present constants.
				return string.Format(
							 CultureInfo.InvariantCulture,
							 "{0}.{1}",
							 BuildNumber,
							 Build
							 );
			}
		}

		public static bool IsDeveloperBuild
		{
			get
			{
				// This is an ordinal string comparison, so with Build "7180" and the reserved
				// "65534" it returns false.
				return Build.Equals(DeveloperBuildRevision);
			}
		}

		public static string Version
		{
			get
			{
				return BuildNumber;
			}
		}
	}
}
