/*
 * Reads and writes values in a native state tree addressed by dot-separated paths. Each accessor
 * joins its path segments, asks the native side for a property handle at that path, then reads or
 * writes through a Property, so conversions follow Property.GetValueAs and Property.SetValue.
 * SetAsync submits the bag with a callback that is kept alive until it fires.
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

    public class StateBag : InteractionObject<StateBag>
    {
        internal StateBag(Context context, IntPtr hStateBag) : base(context, hStateBag, disposeHandle: true) { }

        public string StatePath
        {
            get
            {
                return JalmeTroUtils.GetString(this, JalmeTro.GetStateBagPath);
            }
        }

        /// <summary>
        /// A missing path and an unconvertible value both give default(TValue), such as 0 for int,
        /// so callers cannot tell them apart from a stored zero.
        /// </summary>
        public TValue GetStateValueOrDefault<TValue>(params string[] path)
        {
            TValue value;
            if (TryGetStateValue(out value, path))
            {
                return value;
            }
            
            return default(TValue);
        }

        public bool TryGetStateValue<TValue>(out TValue value, params string[] path)
        {
            string statePath = BuildStatePath(path);

            IntPtr hValue;
            // With the None flag a missing path yields NotFound, which gives false; other results
            // go to Validate.
            if (!InteropHelper.Validate(JalmeTro.GetPropertyForStateValue(this, out hValue, statePath, (int)GetStateValueFlags.None), ResultCode.NotFound))
            {
                value = default(TValue);
                return false;
            }

            var property = new Property(Context, hValue);

            // Only InvalidCastException is caught and turned into false. Other conversion errors,
            // such as a FormatException from Convert.ChangeType or an ArgumentException from
            // Enum.Parse, reach the caller.
            try
            {
                value = property.GetValueAs<TValue>();
            }
            catch (InvalidCastException)
            {
                value = default(TValue);
                return false;
            }

            return true;
        }

        public bool TryGetStateValueAsEnumerable<TValue>(out IEnumerable<TValue> value, params string[] path)
        {
            string statePath = BuildStatePath(path);

            IntPtr hValue;
            if (!InteropHelper.Validate(JalmeTro.GetPropertyForStateValue(this, out hValue, statePath, (int)GetStateValueFlags.None), ResultCode.NotFound))
            {
                value = null;
                return false;
            }

            var property = new Property(Context, hValue);

            try
            {
                value = property.GetValueAsEnumerable<TValue>();
            }
            catch (InvalidCastException)
            {
                value = null;
                return false;
            }

            return true;
        }

        public void SetStateValue<TValue>(TValue value, params string[] path)
        {
            string statePath = BuildStatePath(path);

            IntPtr hValue;
            // The Set flag is passed instead of None, and NotFound is not accepted here, so every
            // result goes straight to Validate before the value is written through the Property
            // setter.
            InteropHelper.Validate(JalmeTro.GetPropertyForStateValue(this, out hValue, statePath, (int)GetStateValueFlags.Set));
            var property = new Property(Context, hValue);
            property.Value = value;
        }

        public void SetAsync(AsyncDataHandler completionHandler)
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
                });

                // The callback releases itself after the handler runs, balancing the KeepAlive
                // call made before the native call.
                context.DontKeepAlive(completionCallback);
            };

            context.KeepAlive(completionCallback);
            InteropHelper.Validate(JalmeTro.SetStateAsync(this, completionCallback, IntPtr.Zero));
        }

        private string BuildStatePath(string[] path)
        {
            // Segments are joined with "." in order, so {"a", "b", "c"} becomes "a.b.c". An empty
            // array gives an empty path, and segments are not checked for dots of their own.
            StringBuilder pathBuilder = new StringBuilder();
            for (int i = 0; i < path.Length; i++)
            {
                if (i > 0)
                {
                    pathBuilder.Append(".");
                }

                pathBuilder.Append(path[i]);
            }
            return pathBuilder.ToString();
        }
    }
}
