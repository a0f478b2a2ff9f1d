/*
 * Stores hate per actor in a dictionary and floors every stored value at zero. Set and Add
 * register an unknown actor at 0 before writing. GetBests collects all actors tied at the highest
 * value, optionally limited to a caller-supplied list.
 */
using System.Collections.Generic;

namespace Tiger.InGame
{
	public class HateList
	{
		private Actor owner;
		private Dictionary<Actor, int> amounts = new Dictionary<Actor, int>();

		public HateList( Actor owner )
		{
			this.owner = owner;
		}

		public void Set( Actor actor, int amount )
		{
			MightRegister( actor );

			amounts[actor] = brivovio.TBMath.Max( 0, amount );
		}

		public void Add( Actor actor, int amount )
		{
			MightRegister( actor );

			// Example: 5 plus -8 stores 0, not -3.
			amounts[actor] = brivovio.TBMath.Max( 0, amounts[actor] + amount );
		}

		public void Remove( Actor actor )
		{
			amounts.Remove( actor );
		}

		public void Clear()
		{
			amounts.Clear();
		}

		public void GetBests( List<Actor> dstBests, List<Actor> optionalSafeList = null )
		{
			dstBests.Clear();

			int currentMax = 0;
			foreach ( KeyValuePair<Actor, int> pair in amounts ) {
				// optionalSafeList が指定されていれば、含まれるものだけを対象にします。
				if ( optionalSafeList != null && !optionalSafeList.Contains( pair.Key ) ) {
					continue;
				}

				// currentMax starts at 0, so actors at 0 are collected while no positive value has
				// appeared. Values A 3, B 5, C 5 yield B and C, in dictionary enumeration order.
				if ( currentMax == pair.Value ) {
					dstBests.Add( pair.Key );
				}
				else if ( currentMax < pair.Value ) {
					// 新しい最大値が見つかったので、リストを作り直します。
					dstBests.Clear();
					dstBests.Add( pair.Key );
					currentMax = pair.Value;
				}
			}
		}

		private void MightRegister( Actor actor )
		{
			if ( !amounts.ContainsKey( actor ) ) {
				amounts.Add( actor, 0 );
			}
		}
	}
}
