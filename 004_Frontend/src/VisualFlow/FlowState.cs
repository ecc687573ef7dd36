using System;

namespace Frontend.VisualFlow
{
    /// <summary>
    /// The transitions that the pages of the wizard ask for.
    /// </summary>
    public enum StateTransition
    {
        NotInstalled,
        AlreadyInstalled,
        ConfirmUninstall,
        Update,
        Next,
        Uninstall,
        Repair,
        Quit,
        Restart,
        InstallationSuccess,
        InstallationSuccessRestartInitiated,
        InstallationSuccessRestartRequired,
        InstallationError,

        /// <summary>Another name for <see cref="Next"/>.</summary>
        Finish = Next,

        /// <summary>Another name for <see cref="Quit"/>.</summary>
        Remove = Quit
    }

    /// <summary>
    /// A state of the wizard: the page it shows and where its transitions lead.
    /// </summary>
    public class FlowState
    {
        public string Id { get; set; }

        /// <summary>The view model of the state's page; null for a state without a page.</summary>
        public Type ViewType { get; set; }

        public FlowTransitionData[] Transitions { get; set; }
    }

    /// <summary>
    /// A transition to a state. The default value leads nowhere: its target is null.
    /// </summary>
    public struct FlowTransitionData
    {
        public FlowTransitionData(StateTransition transitionId, string targetStateId, params object[] args)
        {
            TransitionId = transitionId;
            TargetStateId = targetStateId;
            Args = args;
        }

        public StateTransition TransitionId { get; private set; }

        public string TargetStateId { get; private set; }

        public object[] Args { get; private set; }
    }

    /// <summary>
    /// A page that takes the arguments of its state before it is shown.
    /// </summary>
    public interface IVisualFlowPage
    {
        void BeforeActivation(object[] args);
    }
}
