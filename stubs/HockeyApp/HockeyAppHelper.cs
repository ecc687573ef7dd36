// Stand-in for the crash-reporting service (HockeyApp), which isn't served here. Compiled into
// Tobii.JalmeTro.Configuration.Common. It reports nothing.
using System.Windows;

namespace Tobii.JalmeTro.Configuration.Common.Logging
{
    public static class HockeyAppHelper
    {
        /// <summary>
        /// Would send the application's crashes to the service under the app id; sends nothing.
        /// </summary>
        public static void Init(Application application, string appId)
        {
        }
    }
}
