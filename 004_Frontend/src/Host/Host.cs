using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using Tobii.JalmeTro.Client;
using Tobii.JalmeTro.Client.Foundation;
using Tobii.JalmeTro.Client.Foundation.Wpf;

namespace Tobii.JalmeTro
{
    /// <summary>
    /// The wizard's connection to the eye-tracking engine: a context, connected when the host is
    /// created, and an agent that makes the gaze-enabled elements of the windows interactors.
    /// </summary>
    public class Host : IDisposable
    {
        private readonly Context _context;
        private InteractionAgentHost _agentHost;

        public Host()
        {
            _context = new Context(false);
            _context.EnableConnection();
        }

        public IContext Context
        {
            get { return _context; }
        }

        /// <summary>
        /// Hosts an agent over the WPF elements of the application, on its dispatcher.
        /// </summary>
        public void InitializeWpfAgent()
        {
            var agent = new WpfAgent(new WpfInteractorRepository(Application.Current.Dispatcher));
            _agentHost = new InteractionAgentHost(_context, agent, Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture));
        }

        public void Dispose()
        {
            if (_agentHost != null)
            {
                _agentHost.Dispose();
            }

            _context.Dispose();
        }

        private class WpfAgent : LocatorBasedInteractionAgentBase
        {
            public WpfAgent(IInteractorLocator repository)
            {
                AddLocator(repository);
            }
        }
    }
}
