/*
 * Maps the installer action chosen at construction to localized page texts. Every getter except
 * the progress text switches on that one stored action. The preparing, in-progress, success and
 * error texts cover Install, Uninstall, Update and Repair, and throw NotSupportedException for any
 * other value. The start-page texts exist only for Install and fall back to a placeholder. The
 * progress text depends on the percentage alone.
 */
using System;
using Frontend.Domain;
using Tobii.Bundle.Frontend.UI.Common.Localization;

namespace Frontend.ViewModels.Helpers
{
    class TextHelper
    {
        /// <summary>
        /// Set once in the constructor; every action-based getter reads it and nothing changes it
        /// afterwards.
        /// </summary>
        private InstallerGuideActions _currentAction;
        public TextHelper(InstallerGuideActions currentAction, bool isUpdate = false)
        {
            if (isUpdate)
            {
                _currentAction = currentAction;
            }
            else
            {
                _currentAction = currentAction;
            }
        }

        /// <summary>
        /// Heading shown before work starts, with one resource per action.
        /// </summary>
        public string GetPreparingHeader()
        {
            switch (_currentAction)
            {
                case InstallerGuideActions.Install:
                    {
                        return LanguageResources.Installing_PrimaryHeading_PrepareInstallation;
                    }
                case InstallerGuideActions.Uninstall:
                    {
                        return LanguageResources.Installing_PrimaryHeading_PrepareUninstallation;
                    }
                case InstallerGuideActions.Update:
                    {
                        return LanguageResources.Installing_PrimaryHeading_PrepareUpdate;
                    }
                case InstallerGuideActions.Repair:
                    {
                        return LanguageResources.Installing_PrimaryHeading_PrepareRepair;
                    }
                default:
                    throw new NotSupportedException(string.Format("'{0}' installation action is not supported.", _currentAction));
            }
        }

        /// <summary>
        /// Body text of the error page; an action outside the four handled ones throws rather than
        /// returning text.
        /// </summary>
        internal string GetErrorPageText()
        {
            switch (_currentAction)
            {
                case InstallerGuideActions.Install:
                    {
                        return LanguageResources.Error_Body_InstallationFailed;
                    }
                case InstallerGuideActions.Uninstall:
                    {
                        return LanguageResources.Error_Body_UninstallationFailed;
                    }
                case InstallerGuideActions.Update:
                    {
                        return LanguageResources.Error_Body_UpdateFailed;
                    }
                case InstallerGuideActions.Repair:
                    {
                        return LanguageResources.Error_Body_RepairFailed;
                    }
                default:
                    throw new NotSupportedException(string.Format("'{0}' installation action is not supported.", _currentAction));
            }
        }

        /// <summary>
        /// Heading shown while the action runs, with the same four-way mapping and the same
        /// exception for other values.
        /// </summary>
        internal string GetInProgressHeader()
        {
            switch (_currentAction)
            {
                case InstallerGuideActions.Install:
                    {
                        return LanguageResources.Installing_PrimaryHeading_ProgressInstallation;
                    }
                case InstallerGuideActions.Uninstall:
                    {
                        return LanguageResources.Installing_PrimaryHeading_ProgressUninstallation;
                    }
                case InstallerGuideActions.Update:
                    {
                        return LanguageResources.Installing_PrimaryHeading_ProgressUpdate;
                    }
                case InstallerGuideActions.Repair:
                    {
                        return LanguageResources.Installing_PrimaryHeading_ProgressRepair;
                    }
                default:
                    throw new NotSupportedException(string.Format("'{0}' installation action is not supported.", _currentAction));
            }
        }

        /// <summary>
        /// Builds the formatted percentage, a space and a remark. Exactly 0 returns a dedicated
        /// text with no percentage. Values below 20, including negatives, add the starting remark;
        /// 41 to 59 add the halfway remark; above 80 adds the almost-done remark. From 20 to 40 and
        /// from 60 to 80 the result is the formatted percentage plus a trailing space. For example,
        /// 50 gives the formatted 50 and the halfway remark, while 30 gives only the formatted 30
        /// and the space.
        /// </summary>
        internal string GetProgressStatusText(int percentage)
        {
            if (percentage == 0)
            {
                return LanguageResources.Installing_Body_ProgressZero;
            }

            // The resource is used as a format string with the percentage as its only argument.
            var label = string.Format(LanguageResources.Installing_Body_ProgressPercentage, percentage);
            label += " ";

            if (percentage < 20)
            {
                label += LanguageResources.Installing_Body_StartingRemark;
            }
            else if (percentage > 40 && percentage < 60)
            {
                label += LanguageResources.Installing_Body_OneHalfRemark;
            }
            else if (percentage > 80)
            {
                label += LanguageResources.Installing_Body_AlmostDoneRemark;
            }

            return label;
        }

        /// <summary>
        /// Success body text for the finished action.
        /// </summary>
        internal string GetSuccessMessageText()
        {
            switch (_currentAction)
            {
                case InstallerGuideActions.Install:
                    {
                        return LanguageResources.Success_Body_Installation;
                    }
                case InstallerGuideActions.Uninstall:
                    {
                        return LanguageResources.Success_Body_Uninstallation;
                    }
                case InstallerGuideActions.Update:
                    {
                        return LanguageResources.Success_Body_Update;
                    }
                case InstallerGuideActions.Repair:
                    {
                        return LanguageResources.Success_Body_Repair;
                    }
                default:
                    throw new NotSupportedException(string.Format("'{0}' installation action is not supported.", _currentAction));
            }
        }

        /// <summary>
        /// Success page heading, with the same four-way mapping as the body text.
        /// </summary>
        internal string GetSuccessHeader()
        {
            switch (_currentAction)
            {
                case InstallerGuideActions.Install:
                    {
                        return LanguageResources.Success_PrimaryHeading_Installation;
                    }
                case InstallerGuideActions.Uninstall:
                    {
                        return LanguageResources.Success_PrimaryHeading_Uninstallation;
                    }
                case InstallerGuideActions.Update:
                    {
                        return LanguageResources.Success_PrimaryHeading_Update;
                    }
                case InstallerGuideActions.Repair:
                    {
                        return LanguageResources.Success_PrimaryHeading_Repair;
                    }
                default:
                    throw new NotSupportedException(string.Format("'{0}' installation action is not supported.", _currentAction));
            }
        }

        /// <summary>
        /// Only Install has a start-page description. Every other action, including Uninstall,
        /// Update and Repair, gets the literal placeholder instead of an exception.
        /// </summary>
        internal string GetStartPageText()
        {
            switch (_currentAction)
            {
                case InstallerGuideActions.Install:
                    {
                        return LanguageResources.Start_Body_Description;
                    }
}
            return "[no text]";
        }

        /// <summary>
        /// Follows the same Install-only rule as GetStartPageText.
        /// </summary>
        internal string GetStartPageHeadline()
        {
            switch (_currentAction)
            {
                case InstallerGuideActions.Install:
                    {
                        return LanguageResources.Start_PrimaryHeading_Welcome;
                    }
            }
            return "[no text]";
        }

        /// <summary>
        /// Install gets the Continue label; Uninstall, Update and Repair share the Finish label;
        /// any other action throws.
        /// </summary>
        public string GetSuccessEndInstallationButtonText()
        {
            switch (_currentAction)
            {
                case InstallerGuideActions.Install:
                    {
                        return LanguageResources.Success_Button_Continue;
                    }
                case InstallerGuideActions.Uninstall:
                case InstallerGuideActions.Update:
                case InstallerGuideActions.Repair:
                    {
                        return LanguageResources.Success_Button_Finish;
                    }
                default:
                    throw new NotSupportedException(string.Format("'{0}' installation action is not supported.", _currentAction));
            }
        }
    }
}
