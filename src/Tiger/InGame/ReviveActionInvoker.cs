/*
 * Action query that answers true when at least one revive effect of the action resolves to a
 * target.
 */
using System.Collections.Generic;
using commonDefine;
using DBaccessor;
using brivovio;
using UnityEngine;

namespace Tiger.InGame{
	public class ReviveActionInvoker : IActionQuery{
		public bool IsDeserveAction( Actor actor, uint actionUid){

			BattleActionTargetSelector targetSelector = BattleManager.Instance.TargetSelector;
			int moveToCount = 0;
			BATTLEACTIONPARAM param = DB.Instance.BattleActionParam[ actionUid ];

			for (int i = 0; i < param.effects.Length; ++i) {

				// Effects other than revive are skipped, and the first revive effect with any
				// target ends the search.
				if (param.effects [i].action != (uint)TB_BATTLE_ACTION.ACTION_REVIVE) {
					continue;
				}
				targetSelector.AddTo( actor, param.effects[i].to, true, targets);
				// The count is read before the shared static list is cleared, so the list is empty
				// again for the next effect and the next call.
				moveToCount = targets.Count;
				targets.Clear ();
				if (0 < moveToCount) {
					return true;
				}
			}

			return false;
		}

		private static List<Actor> targets = new List<Actor>( 10 );
	}
}
