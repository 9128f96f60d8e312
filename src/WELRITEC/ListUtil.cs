using System;
using System.Collections.Generic;

namespace WELRITEC
{
	public static class ListUtil
	{
		/// <summary>
		/// Walks a copy, so the action may add to or remove from the list; a null list is empty.
		/// </summary>
		public static void ForEach<T>(List<T> list, Action<T> action)
		{
			if (list != null)
			{
				foreach (T item in list.ToArray())
				{
					action(item);
				}
			}
		}

		/// <summary>
		/// Sorts in place through the non-generic IComparable, which TelneTroUniverseObject
		/// implements explicitly.
		/// </summary>
		public static void QuickSortList<T>(T[] array) where T : IComparable
		{
			Array.Sort(array, (a, b) => a.CompareTo(b));
		}
	}
}
