namespace Frontend.Domain
{
    /// <summary>
    /// What the wizard does with the bundle.
    /// </summary>
    public enum InstallerGuideActions
    {
        Install,
        Uninstall,
        Update,
        Repair,

        /// <summary>
        /// Another name for <see cref="Uninstall"/>.
        /// </summary>
        Remove = Uninstall
    }
}
