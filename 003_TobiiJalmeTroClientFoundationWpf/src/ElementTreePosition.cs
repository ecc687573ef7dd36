namespace Tobii.JalmeTro.Client.Foundation.Wpf
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// The place of an element in its visual tree: the index of each ancestor among its siblings,
    /// from the root down. A later position is drawn above an earlier one.
    /// </summary>
    public class ElementTreePosition : IComparable<ElementTreePosition>, IComparable
    {
        private static readonly DependencyProperty PositionProperty = DependencyProperty.RegisterAttached(
            "ElementTreePosition", typeof(ElementTreePosition), typeof(ElementTreePosition));

        private readonly List<int> _indices;
        private readonly int _frameIndex;

        private ElementTreePosition(List<int> indices, int frameIndex)
        {
            _indices = indices;
            _frameIndex = frameIndex;
        }

        /// <summary>
        /// The element's position, computed at most once per frame index.
        /// </summary>
        public static ElementTreePosition GetUpdatedElementTreePosition(FrameworkElement element, int frameIndex)
        {
            var position = (ElementTreePosition)element.GetValue(PositionProperty);
            if (position == null || position._frameIndex != frameIndex)
            {
                position = new ElementTreePosition(ComputeIndices(element), frameIndex);
                element.SetValue(PositionProperty, position);
            }

            return position;
        }

        /// <summary>
        /// The element's last computed position, or its position now if it has none.
        /// </summary>
        public static ElementTreePosition GetElementTreePosition(FrameworkElement element)
        {
            return (ElementTreePosition)element.GetValue(PositionProperty) ?? GetUpdatedElementTreePosition(element, 0);
        }

        private static List<int> ComputeIndices(DependencyObject element)
        {
            var indices = new List<int>();
            for (DependencyObject parent = VisualTreeHelper.GetParent(element); parent != null; element = parent, parent = VisualTreeHelper.GetParent(element))
            {
                int index = 0;
                while (VisualTreeHelper.GetChild(parent, index) != element)
                {
                    index++;
                }

                indices.Insert(0, index);
            }

            return indices;
        }

        /// <summary>
        /// Compares by the indices from the root; an ancestor comes before its descendants.
        /// </summary>
        public int CompareTo(ElementTreePosition other)
        {
            for (int i = 0; i < Math.Min(_indices.Count, other._indices.Count); i++)
            {
                if (_indices[i] != other._indices[i])
                {
                    return _indices[i].CompareTo(other._indices[i]);
                }
            }

            return _indices.Count.CompareTo(other._indices.Count);
        }

        int IComparable.CompareTo(object obj)
        {
            return CompareTo((ElementTreePosition)obj);
        }
    }
}
