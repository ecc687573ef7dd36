/*
 * Creates trace gaze agents that all share one interactor repository bound to the WPF
 * application's dispatcher.
 */
using System.Windows;
using Tobii.JalmeTro.Client.Foundation;
using Tobii.JalmeTro.Client.Foundation.Wpf;
using Tobii.JalmeTro.Configuration.Common;

namespace Tobii.JalmeTro.TestEyeTracking
{
    public class TestTrackingAgentFactory : ITraceGazeAgentFactory
    {
        private readonly WpfInteractorRepository _repo;

        public TestTrackingAgentFactory()
        {
            // Needs Application.Current to exist when the factory is built.
            _repo = new WpfInteractorRepository(Application.Current.Dispatcher);
        }

        public ITraceGazeAgent CreateTraceGazeAgent()
        {
            return new TestTrackingAgent(_repo);
        }
    }

    public class TestTrackingAgent : TraceGazeAgent
    {
        public TestTrackingAgent(IInteractorLocator locator = null)
        {
            // Without a locator, the agent is created with none added.
            if (locator != null)
            {
                AddLocator(locator);
            }
        }
    }
}
