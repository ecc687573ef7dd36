namespace Tobii.JalmeTro.Configuration.Common.Localization {
    
    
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
                    resourceMan = new global::System.Resources.ResourceManager("Tobii.JalmeTro.Configuration.Common.Localization.LanguageResources", typeof(LanguageResources).Assembly);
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

        /// <summary>Looks up a localized string similar to Close</summary>
        public static string General_Button_Close {
            get {
                return ResourceManager.GetString("General_Button_Close", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Eye tracking could not be tested. Make sure that the eye tracker is connected and try again.</summary>
        public static string TestEyeTracking_MessageBody_TraceGazeErrorDescription {
            get {
                return ResourceManager.GetString("TestEyeTracking_MessageBody_TraceGazeErrorDescription", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Test eye tracking</summary>
        public static string TestEyeTracking_MessageHeading_TraceGazeErrorCaption {
            get {
                return ResourceManager.GetString("TestEyeTracking_MessageHeading_TraceGazeErrorCaption", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Both eyes</summary>
        public static string TestEyeTracking_MultipleChoice_TrackedEyeBoth {
            get {
                return ResourceManager.GetString("TestEyeTracking_MultipleChoice_TrackedEyeBoth", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Left eye</summary>
        public static string TestEyeTracking_MultipleChoice_TrackedEyeLeft {
            get {
                return ResourceManager.GetString("TestEyeTracking_MultipleChoice_TrackedEyeLeft", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Right eye</summary>
        public static string TestEyeTracking_MultipleChoice_TrackedEyeRight {
            get {
                return ResourceManager.GetString("TestEyeTracking_MultipleChoice_TrackedEyeRight", resourceCulture);
            }
        }
    }
}
