// Stand-in for the Caliburn.Micro 3 members that the frontend calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    public interface IHandle
    {
    }

    /// <summary>
    /// Handles the messages of a type that an event aggregator publishes.
    /// </summary>
    public interface IHandle<TMessage> : IHandle
    {
        void Handle(TMessage message);
    }

    public interface IEventAggregator
    {
        void Subscribe(object subscriber);

        void Unsubscribe(object subscriber);

        /// <summary>
        /// Publishes the message to every subscriber that handles its type, in a call that the
        /// marshal runs.
        /// </summary>
        void Publish(object message, Action<Action> marshal);
    }

    public class EventAggregator : IEventAggregator
    {
        /// <summary>
        /// Subscribers are held by strong references in this stub, so each stays until Unsubscribe,
        /// unlike Caliburn.Micro, which holds them by weak references.
        /// </summary>
        private readonly List<object> _subscribers = new List<object>();

        /// <summary>
        /// A null subscriber is added to the list in this stub, unlike Caliburn.Micro, which throws
        /// ArgumentNullException.
        /// </summary>
        public void Subscribe(object subscriber)
        {
            lock (_subscribers)
            {
                if (!_subscribers.Contains(subscriber))
                {
                    _subscribers.Add(subscriber);
                }
            }
        }

        public void Unsubscribe(object subscriber)
        {
            lock (_subscribers)
            {
                _subscribers.Remove(subscriber);
            }
        }

        /// <summary>
        /// A null message reaches no handler here instead of throwing ArgumentNullException as
        /// Caliburn.Micro does.
        /// </summary>
        public void Publish(object message, Action<Action> marshal)
        {
            object[] subscribers;
            lock (_subscribers)
            {
                subscribers = _subscribers.ToArray();
            }

            marshal(() =>
            {
                foreach (object subscriber in subscribers)
                {
                    IEnumerable<Type> handlerTypes = subscriber.GetType().GetInterfaces()
                        .Where(type => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IHandle<>)
                            && type.GetGenericArguments()[0].IsInstanceOfType(message));
                    foreach (Type handlerType in handlerTypes)
                    {
                        try
                        {
                            handlerType.GetMethod("Handle").Invoke(subscriber, new[] { message });
                        }
                        catch (TargetInvocationException e)
                        {
                            throw e.InnerException;
                        }
                    }
                }
            });
        }
    }

    public static class EventAggregatorExtensions
    {
        public static void PublishOnUIThread(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, Execute.OnUIThread);
        }
    }

    /// <summary>
    /// Runs actions on the thread of the user interface: the dispatcher given to
    /// <see cref="InitializeWithDispatcher"/>, or, without one, the calling thread.
    /// </summary>
    public static class Execute
    {
        private static Dispatcher _dispatcher;

        public static void InitializeWithDispatcher()
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        public static void OnUIThread(Action action)
        {
            if (_dispatcher == null)
            {
                action();
                return;
            }

            InvokeOnDispatcher(action);
        }

        public static Task OnUIThreadAsync(Action action)
        {
            if (_dispatcher == null)
            {
                action();
                return Task.FromResult(true);
            }

            return _dispatcher.InvokeAsync(action).Task;
        }

        private static void InvokeOnDispatcher(Action action)
        {
            if (_dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                _dispatcher.Invoke(action);
            }
        }
    }
}
