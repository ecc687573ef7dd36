namespace Tobii.Bundle.Frontend.UI.Common.Localization {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // This class was generated from LanguageResources.resx in the style of the StronglyTypedResourceBuilder.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class LanguageResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal LanguageResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Tobii.Bundle.Frontend.UI.Common.Localization.LanguageResources", typeof(LanguageResources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>Looks up a localized string similar to The installation failed.</summary>
        public static string Error_Body_InstallationFailed {
            get {
                return ResourceManager.GetString("Error_Body_InstallationFailed", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to The repair failed.</summary>
        public static string Error_Body_RepairFailed {
            get {
                return ResourceManager.GetString("Error_Body_RepairFailed", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to The uninstallation failed.</summary>
        public static string Error_Body_UninstallationFailed {
            get {
                return ResourceManager.GetString("Error_Body_UninstallationFailed", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to The update failed.</summary>
        public static string Error_Body_UpdateFailed {
            get {
                return ResourceManager.GetString("Error_Body_UpdateFailed", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to https://support.example.com/eye-tracking</summary>
        public static string General_Link_Support {
            get {
                return ResourceManager.GetString("General_Link_Support", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Almost done.</summary>
        public static string Installing_Body_AlmostDoneRemark {
            get {
                return ResourceManager.GetString("Installing_Body_AlmostDoneRemark", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Halfway there.</summary>
        public static string Installing_Body_OneHalfRemark {
            get {
                return ResourceManager.GetString("Installing_Body_OneHalfRemark", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to {0}% done.</summary>
        public static string Installing_Body_ProgressPercentage {
            get {
                return ResourceManager.GetString("Installing_Body_ProgressPercentage", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Starting...</summary>
        public static string Installing_Body_ProgressZero {
            get {
                return ResourceManager.GetString("Installing_Body_ProgressZero", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Getting started.</summary>
        public static string Installing_Body_StartingRemark {
            get {
                return ResourceManager.GetString("Installing_Body_StartingRemark", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Preparing the installation</summary>
        public static string Installing_PrimaryHeading_PrepareInstallation {
            get {
                return ResourceManager.GetString("Installing_PrimaryHeading_PrepareInstallation", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Preparing the repair</summary>
        public static string Installing_PrimaryHeading_PrepareRepair {
            get {
                return ResourceManager.GetString("Installing_PrimaryHeading_PrepareRepair", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Preparing the uninstallation</summary>
        public static string Installing_PrimaryHeading_PrepareUninstallation {
            get {
                return ResourceManager.GetString("Installing_PrimaryHeading_PrepareUninstallation", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Preparing the update</summary>
        public static string Installing_PrimaryHeading_PrepareUpdate {
            get {
                return ResourceManager.GetString("Installing_PrimaryHeading_PrepareUpdate", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Installing</summary>
        public static string Installing_PrimaryHeading_ProgressInstallation {
            get {
                return ResourceManager.GetString("Installing_PrimaryHeading_ProgressInstallation", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Repairing</summary>
        public static string Installing_PrimaryHeading_ProgressRepair {
            get {
                return ResourceManager.GetString("Installing_PrimaryHeading_ProgressRepair", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Uninstalling</summary>
        public static string Installing_PrimaryHeading_ProgressUninstallation {
            get {
                return ResourceManager.GetString("Installing_PrimaryHeading_ProgressUninstallation", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Updating</summary>
        public static string Installing_PrimaryHeading_ProgressUpdate {
            get {
                return ResourceManager.GetString("Installing_PrimaryHeading_ProgressUpdate", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to This wizard installs the eye tracking software.</summary>
        public static string Start_Body_Description {
            get {
                return ResourceManager.GetString("Start_Body_Description", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Welcome</summary>
        public static string Start_PrimaryHeading_Welcome {
            get {
                return ResourceManager.GetString("Start_PrimaryHeading_Welcome", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to The eye tracking software is installed. Continue to set up your eye tracker.</summary>
        public static string Success_Body_Installation {
            get {
                return ResourceManager.GetString("Success_Body_Installation", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to The eye tracking software is repaired.</summary>
        public static string Success_Body_Repair {
            get {
                return ResourceManager.GetString("Success_Body_Repair", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to The eye tracking software is uninstalled.</summary>
        public static string Success_Body_Uninstallation {
            get {
                return ResourceManager.GetString("Success_Body_Uninstallation", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to The eye tracking software is updated.</summary>
        public static string Success_Body_Update {
            get {
                return ResourceManager.GetString("Success_Body_Update", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Continue</summary>
        public static string Success_Button_Continue {
            get {
                return ResourceManager.GetString("Success_Button_Continue", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Finish</summary>
        public static string Success_Button_Finish {
            get {
                return ResourceManager.GetString("Success_Button_Finish", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Installation complete</summary>
        public static string Success_PrimaryHeading_Installation {
            get {
                return ResourceManager.GetString("Success_PrimaryHeading_Installation", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Repair complete</summary>
        public static string Success_PrimaryHeading_Repair {
            get {
                return ResourceManager.GetString("Success_PrimaryHeading_Repair", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Uninstallation complete</summary>
        public static string Success_PrimaryHeading_Uninstallation {
            get {
                return ResourceManager.GetString("Success_PrimaryHeading_Uninstallation", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Update complete</summary>
        public static string Success_PrimaryHeading_Update {
            get {
                return ResourceManager.GetString("Success_PrimaryHeading_Update", resourceCulture);
            }
        }
    }
}
