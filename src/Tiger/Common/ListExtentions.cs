/*
 * List extension helpers that copy elements of self into dstTo according to membership in
 * compareTo, keeping self's order and duplicates, and return how many were added.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tiger.Common
{
	public static class ListExtentions
	{
		/// <summary>
		/// 積集合 ※重複により結果が膨れたり Self = DstTo の時は利用不可
		/// </summary>
		public static int CorrectProduct<T>( this List<T> self, List<T> compareTo, List<T> dstTo )
		{
			int _count = 0;
			for ( int i = 0; i < self.Count; i++ )
			{
				// Each Contains call scans compareTo; example: self [1,2,2,3] with compareTo [2]
				// adds 2 twice and returns 2.
				if ( compareTo.Contains( self[i] ) )
				{
					dstTo.Add( self[i] );
					_count++;
				}
			}
			return _count;
		}

		/// <summary>
		/// 差集合 ※重複により結果が膨れたり Self = DstTo の時は利用不可
		/// </summary>
		public static int CorrectDifference<T>( this List<T> self, List<T> compareTo, List<T> dstTo )
		{
			int _count = 0;
			for ( int i = 0; i < self.Count; i++ )
			{
				// Example: self [1,2,3] with compareTo [2] adds 1 and 3 and returns 2.
				if ( !compareTo.Contains( self[i] ) )
				{
					dstTo.Add( self[i] );
					_count++;
				}
			}
			return _count;
		}
	}
}
