/*
 * Wraps a native snapshot, a set of interactors, optional bounds and window ids that is built up
 * and then committed to the native side. Static factories create empty snapshots, snapshots tied
 * to a query, or one holding a global interactor, while instance methods add bounds, interactors
 * and window ids. CommitAsync hands over a callback that is kept alive until the native side calls
 * it, and the Task overload wraps that callback. Manual copying rebuilds bounds, window ids and
 * interactors from any ISnapshot.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Tobii.JalmeTro.Common;
using Tobii.JalmeTro.Common.Extensions;
using Tobii.JalmeTro.Common.PropertyBag;
using Tobii.JalmeTro.Common.Timing;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client
{
    using Tobii.JalmeTro.Client.Interop;

    public class Snapshot : InteractionObject<Snapshot>, ISnapshot, IInteractionObject, IMutablePropertyBag, IPropertyBag, ITimestampedData
    {
        internal Snapshot(Context context, IntPtr hSnapshot) : base(context, hSnapshot, disposeHandle: true) { }

        internal static Snapshot Create(Context context)
        {
            IntPtr hSnapshot;
            InteropHelper.Validate(JalmeTro.CreateSnapshot(context, out hSnapshot));
            return new Snapshot(context, hSnapshot);
        }

        internal static Snapshot CreateWithQueryBounds(Query query)
        {
            IntPtr hSnapshot;
            InteropHelper.Validate(JalmeTro.CreateSnapshotWithQueryBounds(query, out hSnapshot));
            return new Snapshot(query.Context, hSnapshot);
        }

        /// <summary>
        /// Both handles come from one native call; the interactor is returned through the out
        /// parameter and the snapshot as the result.
        /// </summary>
        internal static Snapshot CreateWithGlobalInteractor(Context context, string interactorId, out Interactor interactor)
        {
            IntPtr hSnapshot;
            IntPtr hInteractor;
            InteropHelper.Validate(JalmeTro.CreateGlobalInteractorSnapshot(context, interactorId, out hSnapshot, out hInteractor));
            interactor = new Interactor(context, hInteractor);
            return new Snapshot(context, hSnapshot);
        }

        internal static Snapshot CreateForQuery(Query query)
        {
            IntPtr hSnapshot;
            InteropHelper.Validate(JalmeTro.CreateSnapshotForQuery(query, out hSnapshot));
            return new Snapshot(query.Context, hSnapshot);
        }

        public Bounds Bounds
        {
            get
            {
                IntPtr hBounds;
                // A NotFound result means the snapshot has no bounds and gives null; other results
                // go through the usual validation.
                if (!InteropHelper.Validate(JalmeTro.GetSnapshotBounds(this, out hBounds), ResultCode.NotFound))
                {
                    return null;
                }
                return new Bounds(Context, hBounds);
            }
        }

        public IEnumerable<string> WindowIds
        {
            get
            {
                int windowIdCount = 0;
                InteropHelper.Validate(JalmeTro.GetSnapshotWindowIdCount(this, ref windowIdCount));

                var windowIds = new List<string>();

                // Ids are fetched one index at a time after reading the count. The lambda runs
                // inside GetString before the loop advances, so its captured i is the current
                // index.
                for (int i = 0; i < windowIdCount; ++i)
                {
                    string windowId = JalmeTroUtils.GetString((StringBuilder stringBuilder, ref int stringSize) => 
                        JalmeTro.GetSnapshotWindowId(this, i, stringBuilder, ref stringSize));
                    windowIds.Add(windowId);
                }

                return windowIds;
            }
        }

        public IEnumerable<Interactor> Interactors
        {
            // The native call fills a buffer of interactor handles, and each handle is wrapped in
            // a new Interactor for this context.
            get { return JalmeTroUtils.GetObjects(this, JalmeTro.GetInteractors, hInteractor => new Interactor(Context, hInteractor)); }
        }

        public Bounds CreateBounds(BoundsType boundsType)
        {
            IntPtr hBounds;
            InteropHelper.Validate(JalmeTro.CreateSnapshotBounds(this, out hBounds, boundsType));
            return new Bounds(Context, hBounds);
        }

        public void DeleteBounds()
        {
            InteropHelper.Validate(JalmeTro.DeleteSnapshotBounds(this));
        }

        public Interactor CreateInteractor(string interactorId, string parentId, string windowId)
        {
            return Interactor.Create(Context, this, interactorId, parentId, windowId);
        }

        public void RemoveInteractor(string interactorId)
        {
            InteropHelper.Validate(JalmeTro.RemoveInteractor(this, interactorId));
        }

        public void AddWindowId(string windowId)
        {
            InteropHelper.Validate(JalmeTro.AddSnapshotWindowId(this, windowId));
        }

        /// <summary>
        /// The callback is registered with KeepAlive before the native call so it is not collected
        /// while only native code refers to it. When it runs, it builds AsyncData, calls the
        /// optional handler through SafeInvokeClientCode, then releases itself.
        /// </summary>
        public void CommitAsync(AsyncDataHandler completionHandler)
        {
            Context context = Context;
            AsyncDataCallback completionCallback = null;
            completionCallback = (hAsyncData, userParam) =>
            {
                context.SafeInvokeClientCode(() =>
                {
                    AsyncData asyncData = new AsyncData(context, hAsyncData);
                    if (completionHandler != null)
                    {
                        completionHandler(asyncData);
                    }

                    context.DontKeepAlive(completionCallback);
                });
            };

            context.KeepAlive(completionCallback);
            try
            {
                // InterruptedByInteractors is passed to Validate as an allowed result, as NotFound
                // is for Bounds.
                InteropHelper.Validate(JalmeTro.CommitSnapshotAsync(this, completionCallback, IntPtr.Zero),
                    ResultCode.InterruptedByInteractors);
            }
            catch
            {
                // A refused commit never calls back, so the callback is released here.
                context.DontKeepAlive(completionCallback);
                throw;
            }

        }

        /// <summary>
        /// Static: the id is derived from the name by the native side alone, with no context or
        /// snapshot involved.
        /// </summary>
        public static string GenerateVirtualWindowId(string virtualWindowName)
        {
            return JalmeTroUtils.GetString((StringBuilder stringBuilder, ref int stringSize) => 
                JalmeTro.GenerateVirtualWindowId(virtualWindowName, stringBuilder, ref stringSize));
        }

        public Interactor CreateFreeFloatingVirtualWindow(Rect bounds, string id, bool nonoccluding)
        {
            IntPtr hInteractor = IntPtr.Zero;
            // The bool flag is sent as 1 or 0, and the bounds are passed by reference.
            InteropHelper.Validate(JalmeTro.CreateFreeFloatingVirtualWindow(this, ref hInteractor, ref bounds, id, Convert.ToInt32(nonoccluding)));
            return new Interactor(Context, hInteractor);
        }

        public Interactor CreateZLinkedVirtualWindow(Rect bounds, string id, string zlinkedWindowId, bool nonoccluding)
        {
            IntPtr hInteractor = IntPtr.Zero;
            InteropHelper.Validate(JalmeTro.CreateZLinkedVirtualWindow(this, ref hInteractor, ref bounds, id, zlinkedWindowId, Convert.ToInt32(nonoccluding)));
            return new Interactor(Context, hInteractor);
        }

        /// <summary>
        /// Copies bounds and window ids before interactors; it throws if the source is not an ISnapshot.
        /// </summary>
        protected override void CopyContentFromManually(IInteractionObject sourceObject)
        {
            var snapshot = (ISnapshot)sourceObject;
            CopyBounds(snapshot);
            foreach (string windowId in snapshot.WindowIds)
            {
                AddWindowId(windowId);
            }

            CopyInteractors(snapshot);
        }

        private void CopyBounds(ISnapshot sourceObject)
        {
            if (sourceObject == null)
            {
                throw new ArgumentNullException("sourceObject");
            }

            IBounds bounds = sourceObject.Bounds;
            if (bounds != null)
            {
                // A new bounds object of the source's type is created on this snapshot and the
                // source's content is copied into it; a source without bounds adds none.
                CreateBounds(bounds.BoundsType).CopyContentFrom(bounds);
            }
        }

        private void CopyInteractors(ISnapshot sourceObject)
        {
            if (sourceObject == null)
            {
                throw new ArgumentNullException("sourceObject");
            }

            foreach (IInteractor sourceInteractor in sourceObject.Interactors)
            {
                if (sourceInteractor == null)
                {
                    throw new ArgumentException("ISnapshot.GetInteractors() returned an IInteractor with a null value. "
                        + "Remove IInteractor values that are null.");
                }

                // Each source interactor is recreated with its own id, parent id and window id,
                // then its content is copied. A null entry stops the copy with ArgumentException,
                // leaving interactors copied so far in place.
                Interactor interactor = CreateInteractor(
                    sourceInteractor.Id, sourceInteractor.ParentId, sourceInteractor.WindowId);
                interactor.CopyContentFrom(sourceInteractor);
            }
        }

        public Task CommitAsync()
        {
            // The TaskCompletionSource is completed by Context.CompleteAsyncOperation from the
            // AsyncData handed to the callback, so the task waits for the completion callback.
            return TaskCompletionSourceExtensions.Work(new TaskCompletionSource<InteractionObject>(), source =>
            {
                CommitAsync(asyncData => Context.CompleteAsyncOperation(source, asyncData));
            });
        }

        public double Timestamp { get; private set; }

        /// <summary>
        /// Explicit interface members return the concrete wrappers typed as their interfaces.
        /// </summary>
        IEnumerable<IInteractor> ISnapshot.Interactors
        {
            get
            {
                return Interactors;
            }
        }

        IBounds ISnapshot.Bounds
        {
            get
            {
                return Bounds;
            }
        }
    }
}
