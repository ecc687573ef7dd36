/*
 * Provides lazy Select and Cast, which run only as the result is enumerated, and ToArray, which
 * reads its whole source at once through a list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Tobii.JalmeTro.Common.Utils
{
	/// <summary>
	/// The few sequence operations that the client library needs.
	/// </summary>
	public static class Linq
	{
		public static IEnumerable<TOutput> Select<TInput, TOutput>(IEnumerable<TInput> source, Func<TInput, TOutput> transform)
		{
			foreach (var item in source)
			{
				yield return transform(item);
			}
		}

		public static IEnumerable<T> Cast<T>(IEnumerable source)
		{
			foreach (var item in source)
			{
				// An item that is not a T throws InvalidCastException when enumeration reaches it,
				// not when Cast is called.
				yield return (T)item;
			}
		}

		public static T[] ToArray<T>(IEnumerable<T> source)
		{
			return new List<T>(source).ToArray();
		}
	}
}
