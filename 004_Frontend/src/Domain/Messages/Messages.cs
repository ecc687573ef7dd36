using Frontend.VisualFlow;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Frontend.Domain.Messages
{
    /// <summary>Detection is done; the wizard knows what it will do.</summary>
    public class BurnInitializedMessage
    {
    }

    /// <summary>Asks Burn to plan and apply the action.</summary>
    public class BurnStartMessage
    {
        public BurnStartMessage(LaunchAction action)
        {
            Action = action;
        }

        public LaunchAction Action { get; private set; }
    }

    /// <summary>The overall progress of the apply, in percent.</summary>
    public class BurnProgressMessage
    {
        public int Progress { get; set; }
    }

    /// <summary>Burn has applied the action, or failed to.</summary>
    public class BurnDoneMessage
    {
        public Result Result { get; set; }
        public int Status { get; set; }
        public ApplyRestart Restart { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>Planning is done; applying starts.</summary>
    public class PlanCompletedMessage
    {
    }

    /// <summary>Asks the shell to follow a transition of the current state.</summary>
    public class ChangePageMessage
    {
        public ChangePageMessage(StateTransition transition)
        {
            Transition = transition;
        }

        public StateTransition Transition { get; private set; }
    }

    /// <summary>Asks the shell to go to a state, with the arguments for its page.</summary>
    public class SetStateMessage
    {
        public SetStateMessage(string stateId, object[] args = null)
        {
            StateId = stateId;
            Args = args;
        }

        public string StateId { get; private set; }

        public object[] Args { get; private set; }
    }

    /// <summary>Whether Burn is working, during which the wizard can't be closed.</summary>
    public class WorkingStatusMessage
    {
        public WorkingStatusMessage(bool isWorking)
        {
            IsWorking = isWorking;
        }

        public bool IsWorking { get; private set; }
    }
}
