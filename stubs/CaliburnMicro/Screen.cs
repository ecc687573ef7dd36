// Stand-in for the Caliburn.Micro 3 members that the frontend calls.
using System;

namespace Caliburn.Micro
{
    public interface IActivate
    {
        void Activate();
    }

    public interface IDeactivate
    {
        void Deactivate(bool close);
    }

    public class DeactivationEventArgs : EventArgs
    {
        public bool WasClosed { get; set; }
    }

    /// <summary>
    /// A view model with a life cycle: initialized on its first activation, then activated and
    /// deactivated.
    /// </summary>
    public class Screen : PropertyChangedBase, IActivate, IDeactivate
    {
        private string _displayName;

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsInitialized { get; private set; }

        public bool IsActive { get; private set; }

        public event EventHandler<DeactivationEventArgs> Deactivated;

        public void Activate()
        {
            if (IsActive)
            {
                return;
            }

            if (!IsInitialized)
            {
                IsInitialized = true;
                OnInitialize();
            }

            IsActive = true;
            OnActivate();
        }

        public void Deactivate(bool close)
        {
            // Closing an inactive screen runs OnDeactivate and Deactivated here even before its
            // first activation, unlike Caliburn.Micro, which skips a screen that was never
            // initialized.
            if (!IsActive && !close)
            {
                return;
            }

            IsActive = false;
            OnDeactivate(close);
            var handler = Deactivated;
            if (handler != null)
            {
                handler(this, new DeactivationEventArgs { WasClosed = close });
            }
        }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate(bool close)
        {
        }
    }

    /// <summary>
    /// A screen with one active item: activating an item deactivates and closes the one before.
    /// </summary>
    public class Conductor<T> : Screen where T : class
    {
        private T _activeItem;

        public T ActiveItem
        {
            get { return _activeItem; }
        }

        /// <summary>
        /// The old item is closed without asking whether it can close, unlike Caliburn.Micro, whose
        /// conductor consults its close strategy first.
        /// </summary>
        public void ActivateItem(T item)
        {
            if (item != null && item.Equals(_activeItem))
            {
                if (IsActive)
                {
                    (item as IActivate)?.Activate();
                }

                return;
            }

            (_activeItem as IDeactivate)?.Deactivate(true);
            _activeItem = item;
            if (IsActive)
            {
                (item as IActivate)?.Activate();
            }

            NotifyOfPropertyChange("ActiveItem");
        }

        protected override void OnActivate()
        {
            (_activeItem as IActivate)?.Activate();
        }

        protected override void OnDeactivate(bool close)
        {
            (_activeItem as IDeactivate)?.Deactivate(close);
        }
    }
}
