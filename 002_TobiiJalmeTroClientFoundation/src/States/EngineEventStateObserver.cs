namespace Tobii.JalmeTro.Client.Foundation.States
{
    /// <summary>
    /// Passes false to the base observer. Its meaning is defined by EngineStateObserver.
    /// </summary>
    public abstract class EngineEventStateObserver : EngineStateObserver
    {
        /// <summary>Initializes a new instance of the <c>EngineEventStateObserver</c> class.</summary>
        protected EngineEventStateObserver(IContext context) : base(context, false)
        {
        }
    }
}
