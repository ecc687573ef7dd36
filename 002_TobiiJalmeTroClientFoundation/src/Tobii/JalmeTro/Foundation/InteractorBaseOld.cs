using System.Collections.Generic;
using Tobii.JalmeTro.Common.PropertyBag;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Foundation
{
    /// <summary>
    /// Base class of interactors whose members are computed by the derived class.
    /// </summary>
    public abstract class InteractorBaseOld : MutablePropertyBag, IInteractor
    {
        public abstract string Id { get; }

        public abstract string ParentId { get; }

        public abstract string WindowId { get; }

        public abstract double Z { get; }

        public abstract bool IsEnabled { get; }

        public abstract bool IsDeleted { get; }

        public abstract IEnumerable<IBehavior> Behaviors { get; }

        public abstract IBounds Bounds { get; }
    }
}
