/*
 * Holds a snapshot that a caller fills in steps. Interactors are added across calls, the window
 * ids are replaced as a whole, and the bounds are set directly. The ISnapshot view hands them out
 * for reading.
 */
using System.Collections.Generic;
using Tobii.JalmeTro.Common.PropertyBag;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Foundation
{
    /// <summary>
    /// A snapshot in memory: interactors, the windows they are in and the region they cover.
    /// </summary>
    public class Snapshot : MutablePropertyBag, ISnapshot
    {
        private readonly List<IInteractor> _interactors = new List<IInteractor>();
        private readonly List<string> _windowIds = new List<string>();

        public static Snapshot Create()
        {
            return new Snapshot();
        }

        public Bounds Bounds { get; set; }

        public IEnumerable<IInteractor> Interactors
        {
            get { return _interactors; }
        }

        public IEnumerable<string> WindowIds
        {
            get { return _windowIds; }
        }

        public void AddInteractors(IEnumerable<IInteractor> interactors)
        {
            // Appends without checking for duplicates, so adding the same interactor twice lists
            // it twice.
            _interactors.AddRange(interactors);
        }

        public void SetWindowIds(IEnumerable<string> windowIds)
        {
            // Clearing first makes each call replace the ids instead of adding to them.
            _windowIds.Clear();
            _windowIds.AddRange(windowIds);
        }

        IBounds ISnapshot.Bounds
        {
            get { return Bounds; }
        }
    }
}
