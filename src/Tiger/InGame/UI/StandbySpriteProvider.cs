/*
 * Supplies order-number sprites for standby badges. Each number maps to a resource uid in a fixed
 * table, which is loaded through the battle UI's resource loader. Numbers outside the table fall
 * back to its first entry.
 */
using System;
using UnityEngine;

namespace Tiger.InGame.UI
{
	public class StandbySpriteProvider : IStandbySpriteProvider , IDisposable
	{
		/// <summary>
		/// Indexed by order number. The 11 entries cover numbers 0 to 10, and entry 0 is the
		/// fallback.
		/// </summary>
		protected static readonly uint[] ReferenceResourceUids = new uint[]
		{
			270209u,
			270210u,
			270211u,
			270212u,
			270213u,
			270214u,
			270215u,
			270216u,
			270217u,
			270218u,
			270219u,
		};

		public StandbySpriteProvider()
		{
		}

		public	void		Dispose			( )
		{
		//	Empty.
		}

		public Sprite GetOrderNumberSprite(uint number)
		{
			FixUiResourceLoader loader = BattleFixUI.Instance.fixUiResourceLoader;
			// Returns no sprite while the battle UI has no loader.
			if( null == loader )
			{
				return null;
			}

			return loader.GetSpriteFromResourceUid(GetResourceUid(number));
		}

		protected	uint		GetResourceUid	( uint number )
		{
			uint resourceUid = ReferenceResourceUids[0];
			// Number 11 or higher is out of range and uses entry 0, the same as number 0.
			if( number < ReferenceResourceUids.Length )
			{
				resourceUid = ReferenceResourceUids[number];
			}
			return resourceUid;
		}
	}
}
