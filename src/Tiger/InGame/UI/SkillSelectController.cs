/*
 * Records, per actor, a skill order value for each of two slots; every slot starts at
 * STANDBY_DISABLE (-2).
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DBaccessor;

namespace Tiger.InGame.UI
{
	public class SkillSelectController
	{
		public const int STANDBY_NUM_NONE	= -1;
		public const int STANDBY_DISABLE	= -2;
		
		public class SkillOrder
		{
			public const int SLOT_MAX = 2;

			public Actor	_actor;
			public int[]	_slotOrder = new int[SLOT_MAX];

			public SkillOrder( Actor actor )
			{
				_actor = actor;
				for( int i = 0; i < SLOT_MAX; i++ )
				{
					_slotOrder[i] = STANDBY_DISABLE;
				}
			}

			public void SetSlotOrder( int slot, int order )
			{
				// A slot outside 0 to SLOT_MAX - 1 fires a debug assertion and changes nothing.
				if( slot < 0 || SLOT_MAX <= slot )
				{
					UnityEngine.Debug.AssertFormat( false, "SetSlotOrder : 不正なスロットが指定されました. slot[{0}]", slot );
					return;
				}

				_slotOrder[slot] = order;
			}
		}
	}
}
