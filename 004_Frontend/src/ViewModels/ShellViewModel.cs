/*
 * Runs the installer wizard as a state machine over a fixed table of pages. A page asks to move on
 * by publishing a ChangePageMessage with a transition. The shell looks that transition up in the
 * current state and publishes a SetStateMessage with the target id. Handling that message applies
 * side effects for a few ids (quitting, recording the install action on the burn orchestrator,
 * starting the configuration flow), then activates the view model for the new state. A
 * WorkingStatusMessage hides the close button while work is in progress.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using Frontend.VisualFlow;
using Frontend.Services;
using Frontend.Domain.Messages;

namespace Frontend.ViewModels
{
    public sealed class ShellViewModel : Conductor<object>, IShell, IHandle<ChangePageMessage>, IHandle<SetStateMessage>, IHandle<WorkingStatusMessage>
    {
        private readonly IEventAggregator _events;
        private readonly IAppOrchestrator _appOrchestrator;
        private readonly IViewModelProvider _viewModelProvider;
        private IBurnOrchestrator _burnOrchestrator;
        private FlowState _currentState;
        /// <summary>
        /// Static table shared by all instances, mapping each state id to the view model type it
        /// shows and the transitions allowed from it. UNINSTALL, UPDATE and INSTALLING share one
        /// progress view model and differ in the action stored on the burn orchestrator when the
        /// state is entered. Targets such as QUIT, CONFIG and RESTART have no entry here, so they
        /// leave the shown page as it is; only the switch in Handle(SetStateMessage) acts on QUIT
        /// and CONFIG.
        /// </summary>
        private static readonly FlowState[] _flowStates = new FlowState[]
        {
            new FlowState
            {
                // START is the entry page. Its transition decides between uninstall confirmation,
                // the already-installed page, an update, or the license page for a new install.
                Id = "START",
                ViewType = typeof (StartPageViewModel),
                Transitions = new FlowTransitionData[]
                {
                    new FlowTransitionData(StateTransition.ConfirmUninstall, "CONFIRMUNINSTALL"),
                    new FlowTransitionData(StateTransition.AlreadyInstalled, "INSTALLED"),
                    new FlowTransitionData(StateTransition.Update, "UPDATE"),
                    new FlowTransitionData(StateTransition.NotInstalled, "LICENSE"),
                }
            },
            new FlowState
            {
                Id = "INSTALLED",
                ViewType = typeof(AlreadyInstalledViewModel),
                Transitions = new FlowTransitionData[]
                {
                    new FlowTransitionData(StateTransition.Next, "CONFIG"),
                    new FlowTransitionData(StateTransition.Uninstall, "UNINSTALL"),
                    new FlowTransitionData(StateTransition.Repair, "REPAIR"),
                    new FlowTransitionData(StateTransition.Quit, "QUIT"), 
                }
            },
            new FlowState
            {
                Id = "LICENSE",
                ViewType = typeof(LicenseAgreementPageViewModel),
                Transitions = new FlowTransitionData[]
                {
                    new FlowTransitionData(StateTransition.Next, "INSTALLING"),
                }
            },
            new FlowState
            {
                Id = "CONFIRMUNINSTALL",
                ViewType = typeof(ConfirmUninstallViewModel),
                Transitions = new FlowTransitionData[]
                {
                    new FlowTransitionData(StateTransition.Next, "UNINSTALL"),
                    new FlowTransitionData(StateTransition.Quit, "QUIT"), 
                }
            },
            new FlowState
            {
                Id = "UNINSTALL",
                ViewType = typeof(InstallingPageViewModel),
                Transitions = new FlowTransitionData[]
                {
                    new FlowTransitionData(StateTransition.InstallationSuccess, "INSTALL SUCCESS"),
                    new FlowTransitionData(StateTransition.InstallationSuccessRestartInitiated,
                        "INSTALL SUCCESS RESTARTING"),
                    new FlowTransitionData(StateTransition.InstallationSuccessRestartRequired,
                        "INSTALL SUCCESS SHOULD RESTART"),
                    new FlowTransitionData(StateTransition.InstallationError, "INSTALL ERROR"),
                }
            },
            new FlowState
            {
                Id = "UPDATE",
                ViewType = typeof(InstallingPageViewModel),
                Transitions = new FlowTransitionData[]
                {
                    new FlowTransitionData(StateTransition.InstallationSuccess, "INSTALL SUCCESS"), 
                    new FlowTransitionData(StateTransition.InstallationError, "INSTALL ERROR"), 
                }
            },
            new FlowState
            {
                Id = "REPAIR",
                ViewType = null,
                Transitions = new FlowTransitionData[]{}
            },
            new FlowState
            {
                Id = "INSTALLING",
                ViewType = typeof(InstallingPageViewModel),
                Transitions = new FlowTransitionData[]
                {
                    new FlowTransitionData(StateTransition.InstallationSuccess, "INSTALL SUCCESS"),
                    new FlowTransitionData(StateTransition.InstallationError, "INSTALL ERROR"), 
                }
            },
            new FlowState
            {
                Id = "INSTALL SUCCESS",
                ViewType = typeof(SuccessPageViewModel),
                Transitions = new FlowTransitionData[]
                {
                    new FlowTransitionData(StateTransition.Next, "CONFIG"),
                    new FlowTransitionData(StateTransition.Quit, "QUIT"),
                }
            },
            new FlowState
            {
                Id = "INSTALL SUCCESS RESTARTING",
                ViewType = typeof(SuccessPageViewModel),
                Transitions = new FlowTransitionData[]
                {
                    new FlowTransitionData(StateTransition.Next, "CONFIG FLOW CONNECTING"),
                    new FlowTransitionData(StateTransition.Quit, "QUIT"),
                }
            },
            new FlowState
            {
                Id = "INSTALL SUCCESS SHOULD RESTART",
                ViewType = typeof(SuccessPageViewModel),
                Transitions = new FlowTransitionData[]
                {
                    new FlowTransitionData(StateTransition.Restart, "RESTART"),
                    new FlowTransitionData(StateTransition.Quit, "QUIT"),
                }
            },
            new FlowState
            {
                Id = "INSTALL ERROR",
                ViewType = typeof(ErrorPageViewModel),
                Transitions = new FlowTransitionData[]
                {
                    new FlowTransitionData(StateTransition.Next, "???"),
                    new FlowTransitionData(StateTransition.Quit, "QUIT"),
                }
            },
            new FlowState
            {
                Id = "GENERIC ERROR",
                ViewType = typeof(ErrorPageViewModel),
                Transitions = new FlowTransitionData[]
                {
                    new FlowTransitionData(StateTransition.Next, "???"),
                    new FlowTransitionData(StateTransition.Quit, "QUIT"), 
                }
            },
            new FlowState
            {
                Id = "NEXT",
                ViewType = null,
                Transitions = new FlowTransitionData[]{}
            }
        };

        public ShellViewModel(IEventAggregator events, IAppOrchestrator appOrchestrator, IViewModelProvider viewModelProvider, IBurnOrchestrator burnOrchestrator)
        {
            _events = events;
            // Subscribing here lets the three Handle methods receive published messages for the
            // shell's whole lifetime.
            _events.Subscribe(this);
            _appOrchestrator = appOrchestrator;
            _viewModelProvider = viewModelProvider;
            _burnOrchestrator = burnOrchestrator;
            DisplayName = "Lumo Eye Tracker";
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // The close button starts visible, and the main window is set up when the shell
            // initializes.
            CloseButtonIsVisible = true;
            _appOrchestrator.InitializeMainWindow();
        }

        private bool _closeButtonIsVisible;
        public bool CloseButtonIsVisible
        {
            get { return _closeButtonIsVisible; }
            set
            {
                // Notifies bindings only on an actual change.
                if (_closeButtonIsVisible == value) return;
                _closeButtonIsVisible = value;
                NotifyOfPropertyChange(() => CloseButtonIsVisible);
            }
        }

        public void CloseButton()
        {
            // Goes through the orchestrator, the same path the QUIT state takes.
            _appOrchestrator.Quit();
        }

        public void Handle(ChangePageMessage message)
        {
            // Page transitions are ignored until a SetStateMessage has set a state that has a
            // view.
            if(_currentState == null) return;

            // Only the first transition with a matching id counts. A target that is null or equal
            // to the current state id publishes nothing, so a page cannot re-enter its own state
            // this way.
            var transition = _currentState.Transitions.FirstOrDefault(p => p.TransitionId == message.Transition);
            if (transition.TargetStateId != null 
                && transition.TargetStateId != _currentState.Id)
            {
                // The change is republished rather than applied here, so transitions and direct
                // state requests share the SetStateMessage path, including the arguments handed to
                // the new page.
                _events.PublishOnUIThread(new SetStateMessage(transition.TargetStateId, transition.Args));
            }
        }

        public void Handle(SetStateMessage message)
        {
            // These side effects run before the table lookup, so they happen even for ids with no
            // page. QUIT returns early and never touches the current state.
            switch (message.StateId)
            {
                case "QUIT":
                    _appOrchestrator.Quit();
                    return;
                case "UNINSTALL":
                    // The action is stored before the progress page is activated, so it is already
                    // set when that page appears.
                    _burnOrchestrator.CurrentInstallerGuideAction = Domain.InstallerGuideActions.Uninstall;
                    break;
                case "INSTALLING":
                    _burnOrchestrator.CurrentInstallerGuideAction = Domain.InstallerGuideActions.Install;
                    break;
                case "CONFIG":
                    // This call blocks while ConnectEt waits up to five seconds. CONFIG has no
                    // table entry, so the current page stays shown afterwards.
                    _appOrchestrator.StartConfigurationFlow();
                    break;
                case "UPDATE":
                    _burnOrchestrator.CurrentInstallerGuideAction = Domain.InstallerGuideActions.Update;
                    break;
            }

            var newState = _flowStates.FirstOrDefault(s => s.Id == message.StateId);
            // An unknown id, or one whose state has no ViewType such as REPAIR or NEXT, leaves
            // both the current state and the shown page unchanged.
            if (newState == null || newState.ViewType == null) return;
            _currentState = newState;
            
            // _currentState is already updated at this point, even if the provider returns no
            // view.
            var view = _viewModelProvider.GetView(_currentState.ViewType);
            if (view != null)
            {
                (view as IVisualFlowPage)?.BeforeActivation(message.Args);
                ActivateItem(view);
            }
        }

        public void Handle(WorkingStatusMessage message)
        {
            // The close button is hidden while work is reported and shown again when it stops.
            CloseButtonIsVisible = !message.IsWorking;
        }
    }
}
