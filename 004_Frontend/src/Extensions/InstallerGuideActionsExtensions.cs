/*
 * Maps the wizard's action to the LaunchAction that Burn plans with; Install and Update share one
 * Burn action, since an update installs the new bundle.
 */
using System;
using Frontend.Domain;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Frontend.Extensions
{
    public static class InstallerGuideActionsExtensions
    {
        /// <summary>
        /// The Burn action that carries out the wizard's action; an update installs the new bundle.
        /// </summary>
        public static LaunchAction ToLaunchAction(this InstallerGuideActions action)
        {
            switch (action)
            {
                case InstallerGuideActions.Install:
                case InstallerGuideActions.Update:
                    return LaunchAction.Install;
                // Remove has the same enum value as Uninstall, so it arrives here too.
                case InstallerGuideActions.Uninstall:
                    return LaunchAction.Uninstall;
                case InstallerGuideActions.Repair:
                    return LaunchAction.Repair;
                // Only an integer cast to the enum outside its named values reaches this.
                default:
                    throw new NotSupportedException(string.Format("'{0}' installation action is not supported.", action));
            }
        }
    }
}
