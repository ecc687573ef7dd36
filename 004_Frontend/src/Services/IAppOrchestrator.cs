namespace Frontend.Services
{
    /// <summary>
    /// What the wizard asks of the program around it.
    /// </summary>
    public interface IAppOrchestrator
    {
        void InitializeMainWindow();

        void OpenEulaLink();

        void OpenSupportLink();

        void Quit();

        void StartConfigurationFlow();
    }
}
