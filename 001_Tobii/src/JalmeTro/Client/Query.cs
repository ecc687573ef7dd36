/*
 * Wraps a native query handle and exposes its bounds, the window ids it covers, and a ProcessId
 * read from its property bag. Each read goes to the native side again and builds fresh wrappers or
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Tobii.JalmeTro.Common;
using Tobii.JalmeTro.Common.PropertyBag;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client
{
    using Tobii.JalmeTro.Client.Interop;

    public class Query : InteractionObject<Query>, IQuery, IInteractionObject, IMutablePropertyBag, IPropertyBag
    {
        internal Query(Context context, IntPtr hQuery) : base(context, hQuery, disposeHandle: true) { }

        public Bounds Bounds
        {
            get
            {
                IntPtr hBounds;
                InteropHelper.Validate(JalmeTro.GetQueryBounds(this, out hBounds));
                return new Bounds(Context, hBounds);
            }
        }

        public IEnumerable<string> WindowIds
        {
            get
            {
                // The count is read first, then each id is fetched by index through
                // JalmeTroUtils.GetString, with each result checked by InteropHelper.Validate.
                int windowIdCount = 0;
                InteropHelper.Validate(JalmeTro.GetQueryWindowIdCount(this, ref windowIdCount));

                var windowIds = new List<string>();

                for (int i = 0; i < windowIdCount; ++i)
                {
                    string windowId = JalmeTroUtils.GetString((StringBuilder stringBuilder, ref int stringSize) => 
                        JalmeTro.GetQueryWindowId(this, i, stringBuilder, ref stringSize));
                    windowIds.Add(windowId);
                }

                return windowIds;
            }
        }
        
        public string ProcessId
        {
            get
            {
                // ProcessId is read from the generic property bag rather than through a dedicated
                // native call.
                return GetPropertyValue<string>("ProcessId");
            }
        }

        IBounds IQuery.Bounds
        {
            get
            {
                return Bounds;
            }
        }
    }
}
