using System.Collections.Generic;
using System.Linq;
using Tobii.JalmeTro.Common.Mathematics;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Foundation
{
    /// <summary>
    /// An interactor of a tree, with its place among its siblings.
    /// </summary>
    public class InteractorNode
    {
        public InteractorNode(IInteractor interactor, int order)
        {
            Interactor = interactor;
            Order = order;
        }

        public IInteractor Interactor { get; private set; }

        /// <summary>
        /// The order in which the node was added; it orders siblings of the same z.
        /// </summary>
        public int Order { get; private set; }
    }

    /// <summary>
    /// The interactors of one window, as a tree built from their parent ids. An interactor whose
    /// parent is not in the tree is at the top of it.
    /// </summary>
    public class InteractorTree
    {
        private readonly bool _orderSiblingsByZ;
        private int _addedCount;

        public InteractorTree(string windowId, bool orderSiblingsByZ)
        {
            WindowId = windowId;
            _orderSiblingsByZ = orderSiblingsByZ;
            Nodes = new Dictionary<string, InteractorNode>();
        }

        public string WindowId { get; private set; }

        /// <summary>
        /// The nodes of the tree by interactor id.
        /// </summary>
        public Dictionary<string, InteractorNode> Nodes { get; private set; }

        /// <summary>
        /// Adds the interactors, replacing those with the same ids, and grows interactorsBounds to
        /// hold their bounds. Their order among siblings starts at orderOffset plus the number of
        /// nodes added before.
        /// </summary>
        public void AddInteractorsToTree(IEnumerable<IInteractor> interactors, ref Rectangle interactorsBounds, int orderOffset)
        {
            foreach (IInteractor interactor in interactors)
            {
                Nodes[interactor.Id] = new InteractorNode(interactor, orderOffset + _addedCount++);
                interactorsBounds.Union(interactor.Bounds.ToRectangle());
            }
        }

        public bool TryGetNode(string interactorId, out InteractorNode node)
        {
            return Nodes.TryGetValue(interactorId, out node);
        }

        public bool TryRemoveNode(string interactorId)
        {
            return Nodes.Remove(interactorId);
        }

        /// <summary>
        /// The nodes whose bounds intersect the rectangle, with all their ancestors, each parent
        /// before its children and siblings ordered by z (when the tree orders by z) and then by
        /// the order they were added.
        /// </summary>
        public IEnumerable<InteractorNode> GetNodesInsideBoundsWithParentsWithOrderedSiblings(Rectangle bounds)
        {
            var included = new HashSet<InteractorNode>();
            foreach (InteractorNode node in Nodes.Values.Where(n => n.Interactor.Bounds.ToRectangle().IntersectsWith(bounds)))
            {
                for (InteractorNode current = node; current != null && included.Add(current); current = GetParent(current))
                {
                }
            }

            var result = new List<InteractorNode>();
            AddInOrder(included.Where(node => !included.Contains(GetParent(node))), included, result);
            return result;
        }

        private InteractorNode GetParent(InteractorNode node)
        {
            InteractorNode parent;
            return node.Interactor.ParentId != null && Nodes.TryGetValue(node.Interactor.ParentId, out parent) ? parent : null;
        }

        private void AddInOrder(IEnumerable<InteractorNode> siblings, HashSet<InteractorNode> included, List<InteractorNode> result)
        {
            foreach (InteractorNode node in siblings.OrderBy(n => _orderSiblingsByZ ? n.Interactor.Z : 0).ThenBy(n => n.Order))
            {
                result.Add(node);
                AddInOrder(included.Where(child => GetParent(child) == node), included, result);
            }
        }
    }
}
