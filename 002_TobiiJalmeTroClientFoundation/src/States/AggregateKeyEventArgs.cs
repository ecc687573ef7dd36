namespace Tobii.JalmeTro.Client.Foundation.States
{
    /// <summary>
    /// Carries a single aggregate key event to handlers.
    /// </summary>
    public class AggregateKeyEventArgs
    {
        ///<summary>AggregateKeyEvent of the key pressed</summary>
        public AggregateKeyEvent ModeKey { get; private set; }

        ///<summary>Initializes a new instance of the <c>AggregateKeyEventArgs</c> class.</summary>
       ///<param name="modeKey">Aggregate key event</param> 
        public AggregateKeyEventArgs(AggregateKeyEvent modeKey)
        {
            ModeKey = modeKey;
        }
    }
}
