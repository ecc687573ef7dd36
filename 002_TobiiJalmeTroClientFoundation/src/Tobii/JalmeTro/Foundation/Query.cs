/*
 * Holds a query's bounds, process id and window ids, fixed at creation. The window ids are copied
 * into a list, so the caller's sequence is read only once. Bounds is exposed as the concrete
 * Bounds type, and as IBounds through the explicit IQuery.Bounds.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Tobii.JalmeTro.Common.Mathematics;
using Tobii.JalmeTro.Common.PropertyBag;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Foundation
{
    /// <summary>
    /// A query in memory: a region, a process and windows.
    /// </summary>
    public class Query : MutablePropertyBag, IQuery
    {
        private Query(Bounds bounds, string processId, IEnumerable<string> windowIds)
        {
            Bounds = bounds;
            ProcessId = processId;
            WindowIds = windowIds.ToList();
        }

        public static Query Create(Bounds bounds, string processId, IEnumerable<string> windowIds)
        {
            return new Query(bounds, processId, windowIds);
        }

        public Bounds Bounds { get; private set; }

        public string ProcessId { get; private set; }

        public IEnumerable<string> WindowIds { get; private set; }

        IBounds IQuery.Bounds
        {
            get { return Bounds; }
        }

        public override string ToString()
        {
            // ToRectangle gives an empty rectangle for null bounds and reads a missing X, Y, Width
            // or Height as 0, so Bounds.Empty prints as (0, 0, 0, 0).
            Rectangle rectangle = Bounds.ToRectangle();
            return string.Format(CultureInfo.InvariantCulture, "Query of process {0} for ({1}, {2}, {3}, {4}) in windows [{5}]",
                ProcessId, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, string.Join(", ", WindowIds));
        }
    }
}
