/*
 * Holds an interactor's members in readonly fields, set once through the factory methods and never
 * reassigned. Create(IInteractor) snapshots another interactor: it copies the bounds into a new
 * Bounds and the behaviors sequence into a list, but keeps the same behavior objects. The class is
 * also a MutablePropertyBag through its base, yet these members live in fields, not in the bag's
 * properties.
 */
using System.Collections.Generic;
using System.Linq;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Foundation
{
    /// <summary>
    /// An interactor in memory, with fixed values.
    /// </summary>
    public class Interactor : InteractorBaseOld
    {
        private readonly string _id;
        private readonly string _parentId;
        private readonly string _windowId;
        private readonly double _z;
        private readonly IBounds _bounds;
        private readonly List<IBehavior> _behaviors;
        private readonly bool _isEnabled;
        private readonly bool _isDeleted;

        private Interactor(string id, string parentId, string windowId, double z, IBounds bounds, IEnumerable<IBehavior> behaviors, bool isEnabled, bool isDeleted)
        {
            _id = id;
            _parentId = parentId;
            _windowId = windowId;
            _z = z;
            _bounds = bounds;
            // ToList reads the behaviors once here, so later changes to the source sequence don't
            // show; a null sequence throws ArgumentNullException.
            _behaviors = behaviors.ToList();
            _isEnabled = isEnabled;
            _isDeleted = isDeleted;
        }

        public static Interactor Create(string id, string parentId, string windowId, double z, IBounds bounds, IEnumerable<IBehavior> behaviors, bool isEnabled, bool isDeleted)
        {
            return new Interactor(id, parentId, windowId, z, bounds, behaviors, isEnabled, isDeleted);
        }

        /// <summary>
        /// A copy of the interactor's values as they are now.
        /// </summary>
        public static Interactor Create(IInteractor source)
        {
            // Null bounds stay null; other bounds become a new Bounds with the same bounds type
            // and the same property values, in the source's order.
            return new Interactor(source.Id, source.ParentId, source.WindowId, source.Z,
                source.Bounds == null ? null : Tobii.JalmeTro.Foundation.Bounds.Create(source.Bounds), source.Behaviors, source.IsEnabled, source.IsDeleted);
        }

        public override string Id { get { return _id; } }

        public override string ParentId { get { return _parentId; } }

        public override string WindowId { get { return _windowId; } }

        public override double Z { get { return _z; } }

        public override bool IsEnabled { get { return _isEnabled; } }

        public override bool IsDeleted { get { return _isDeleted; } }

        public override IEnumerable<IBehavior> Behaviors { get { return _behaviors; } }

        public override IBounds Bounds { get { return _bounds; } }
    }
}
