/*
 * Lets a caller register a global interactor from one behavior and one callback. The manager
 * supplies the id through the factory lambda. The nested GlobalInteractor stores that id, reports
 * a fixed window id, a fixed parent id, Z of 0 and empty bounds, and routes events of its
 * behavior's type to the callback through its base class.
 */
using System;
using System.Collections.Generic;
using Tobii.JalmeTro.Client.Foundation;
using Tobii.JalmeTro.Common.PropertyBag;
using Tobii.JalmeTro.Foundation;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Foundation
{
    public static class IGlobalInteractorManagerExtensions
    {
        public static IGlobalInteractor CreateGlobalInteractor(this IGlobalInteractorManager self, IBehavior behavior, Action<IBehavior> eventHandler)
        {
            // The manager chooses the id and passes it to this lambda, which builds the
            // interactor.
            return self.CreateGlobalInteractor(id => new GlobalInteractor(id, behavior, eventHandler));
        }

        private class GlobalInteractor : EventHandlingInteractorBase, IGlobalInteractor
        {
            private readonly string _id;
            private readonly IBehavior _behavior;

            /// <summary>
            /// New interactors start enabled and not deleted; the two setters flip these flags
            /// without further checks.
            /// </summary>
            private bool _isEnabled = true;
            private bool _isDeleted = false;


            public GlobalInteractor(string id, IBehavior behavior, Action<IBehavior> eventHandler)
            {
                _id = id;
                _behavior = behavior;
                // Only the supplied behavior's type gets a handler, so events carrying other
                // behavior types are ignored.
                SetEventBehaviorHandler(behavior.BehaviorType, eventHandler);
            }

            public void SetEnabled(bool isEnabled)
            {
                _isEnabled = isEnabled;
            }

            public override bool IsEnabled
            {
                get { return _isEnabled; }
            }

            public void SetDeleted(bool isDeleted)
            {
                _isDeleted = isDeleted;
            }

            public override bool IsDeleted
            {
                get { return _isDeleted; }
            }

            public override string Id
            {
                get { return _id; }
            }

            public override string ParentId
            {
                get { return "_RootId"; }
            }

            public override string WindowId
            {
                get { return "GlobalInteractorWindowId"; }
            }

            public override double Z
            {
                get { return 0; }
            }

            public override IEnumerable<IBehavior> Behaviors
            {
                // A new one-element array is returned on each read.
                get { return new[] { _behavior }; }
            }

            public override IBounds Bounds
            {
                get { return Tobii.JalmeTro.Foundation.Bounds.Empty; }
            }
        }
    }
}
