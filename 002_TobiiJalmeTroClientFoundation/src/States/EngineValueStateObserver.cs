using System.Threading.Tasks;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Foundation.States
{
    /// <summary>
    /// Base class for classes that observe and set engine state values.
    /// </summary>
    public abstract class EngineValueStateObserver : EngineStateObserver
    {
        private readonly IContext _context;

        /// <summary>
        /// Initializes the EngineValueStateObserver.
        /// </summary>
        /// <param name="context">TX Context that will be used to query and set engine states.</param>
        protected EngineValueStateObserver(IContext context) : base(context, true)
        {
            // Kept separately because the base class holds its copy privately.
            _context = context;
        }

        /// <summary>
        /// Sets the state on the main thread using the Interaction API.
        /// </summary>
        /// <param name="statePath">The state path.</param>
        /// <param name="stateData">The state data to set. Must be a type supported by the engine.</param>
        protected Task SetStateAsync(string statePath, object stateData)
        {
            // Returns the context's task directly; callers must observe it to see failures.
            return _context.SetStateAsync(statePath, stateData);
        }
    }
}
