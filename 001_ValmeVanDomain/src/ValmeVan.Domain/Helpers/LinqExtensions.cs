/*
 * Lazily keeps the first element for each selected key, in source order.
 */
using System;
using System.Collections.Generic;

namespace ValmeVan.Domain.Helpers
{
	public static class LinqExtensions
	{
		public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			var knownKeys = new HashSet<TKey>();
			foreach (var element in source)
			{
				var key = keySelector(element);
				// Add returns false for a repeated key, so later duplicates are skipped.
				if (knownKeys.Add(key))
				{
					yield return element;
				}
			}
		}
	}
}
