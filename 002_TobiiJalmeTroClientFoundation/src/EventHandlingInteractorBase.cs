/*
 * Routes incoming interaction events to callbacks keyed by behavior type. Subclasses register one
 * handler per BehaviorType, and HandleEvent walks the event's behaviors and invokes the handler
 * that matches each one's type.
 */
using System;
using System.Collections.Concurrent;
using Tobii.JalmeTro.Common.Extensions;
using Tobii.JalmeTro.Framework;
using Tobii.JalmeTro.Foundation;

namespace Tobii.JalmeTro.Client.Foundation
{
    public abstract class EventHandlingInteractorBase : InteractorBaseOld, IInteractionEventTarget
    {
        /// <summary>
        /// A concurrent map lets handlers be set or removed from other threads while events are
        /// being dispatched; each type holds one handler.
        /// </summary>
        private readonly ConcurrentDictionary<BehaviorType, Action<IBehavior>> _eventBehaviorHandlers = new ConcurrentDictionary<BehaviorType, Action<IBehavior>>();

        protected EventHandlingInteractorBase()
        {
        }

        public override bool IsDeleted
        {
            get { return false; }
        }

        protected void SetEventBehaviorHandler(BehaviorType behaviorType, Action<IBehavior> handler)
        {
            // AddOrUpdate replaces any handler already set for this type rather than chaining it.
            _eventBehaviorHandlers.AddOrUpdate(behaviorType, handler, (k, v) => handler);
        }

        protected void RemoveEventBehaviorHandler(BehaviorType behaviorType)
        {
            _eventBehaviorHandlers.Remove(behaviorType);
        }

        void IInteractionEventTarget.HandleEvent(IInteractionEvent @event)
        {
            foreach (var behavior in @event.Behaviors)
            {
                var behaviorType = behavior.BehaviorType;
                Action<IBehavior> handler;
                // Behaviors whose type has no handler are skipped silently. An event carrying two
                // behaviors of the same type calls that handler twice.
                if (_eventBehaviorHandlers.TryGetValue(behaviorType, out handler))
                {
                    handler(behavior);
                }
            }
        }
    }
}
