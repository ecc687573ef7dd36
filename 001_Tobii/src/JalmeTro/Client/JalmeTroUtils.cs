/*
 * Wraps native calls that fill caller-supplied buffers or strings using a two-call size protocol:
 * first the size is asked for, then storage of that size is passed in for the data. The
 * ref-parameter overloads hand back the raw ResultCode, while the value-returning overloads pass
 * it to InteropHelper.Validate and return the data. The HandleWrapper overloads bind a handle into
 * the delegate, so property, query and snapshot wrappers all share the same sizing logic.
 */
namespace Tobii.JalmeTro.Client
{
    using System;
    using System.Text;
    using Tobii.JalmeTro.Common;
    using Tobii.JalmeTro.Common.PropertyBag;
    using Tobii.JalmeTro.Common.Utils;
    using Tobii.JalmeTro.Client.Interop;
    using Tobii.JalmeTro.Framework;

    internal static class JalmeTroUtils
    {
        /// <summary>
        /// With no buffer, the first call passes a zero address to learn the element count, and an
        /// Ok result with a count of zero ends with an empty array. With a buffer, it is tried at
        /// its current length and returned on Ok. Otherwise the count written back by the callee
        /// sizes a fresh array for one final call, whose result is returned as is.
        /// </summary>
        public static ResultCode GetBufferData<T>(ref T[] buffer, GetBufferDelegate getBuffer)
        {
            ResultCode result;
            int count = 0;

            if (buffer == null)
            {
                result = getBuffer(IntPtr.Zero, ref count);
                if (result == ResultCode.Ok && count == 0)
                {
                    buffer = new T[count];
                    return result;
                }
            }
            else
            {
                count = buffer.Length;
                using (var pBuf = Pin.Create(buffer))
                {
                    result = getBuffer((IntPtr)pBuf, ref count);
                }

                if (result == ResultCode.Ok)
                {
                    return result;
                }
            }

            buffer = new T[count];
            using (var pBuf = Pin.Create(buffer))
            {
                result = getBuffer((IntPtr)pBuf, ref count);
            }
            return result;
        }

        public static T[] GetBufferData<T>(GetBufferDelegate getBuffer)
        {
            T[] buffer = null;

            InteropHelper.Validate(GetBufferData<T>(ref buffer, getBuffer));

            return buffer;
        }

        public static T[] GetBufferData<T>(HandleWrapper handle, GetBufferDataPInvokeDelegate getBuffer)
        {
            // Each element of the buffer is a native handle, which transform turns into a wrapper
            // object, in buffer order.
            return GetBufferData<T>((IntPtr pBuf, ref int size) => getBuffer(handle, pBuf, ref size));
        }

        public static TOutput[] GetObjects<TOutput>(HandleWrapper handle, GetBufferDataPInvokeDelegate getBuffer, Func<IntPtr, TOutput> transform)
        {
            return Linq.ToArray(Linq.Select(GetBufferData<IntPtr>(handle, getBuffer), transform));
        }

        public static ResultCode GetString(out string value, GetStringDelegate getString)
        {
            value = "";

            int size = 0;
            var result = getString(null, ref size);
            if (result != ResultCode.Ok)
            {
                return result;
            }

            if (size == 0)
            {
                return ResultCode.Ok;
            }

            // The builder's capacity is the size reported by the first call, so the second call
            // gets room for that many characters.
            var stringBuilder = new StringBuilder(size);
            result = getString(stringBuilder, ref size);
            if (result == ResultCode.Ok)
            {
                value = stringBuilder.ToString();
            }

            return result;
        }

        public static string GetString(HandleWrapper handle, GetStringPInvokeDelegate getString, int estimatedSize = 0)
        {
            return GetString((StringBuilder stringBuilder, ref int stringSize) => 
                    getString(handle, stringBuilder, ref stringSize));
        }

        public static string GetString(GetStringDelegate getString)
        {
            string value;
            InteropHelper.Validate(GetString(out value, getString));
            return value;
        }
    }
}
