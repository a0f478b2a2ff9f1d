/*
 * Decides whether a heal action is worth using: it gathers the action's main targets and answers
 * true once any living target's HP rate is below the border read from common key 20024.
 */
using System.Collections.Generic;
using DBaccessor;
using brivovio;

namespace Tiger.InGame{
	public class HealActionQuery : IActionQuery{
		public bool IsDeserveAction( Actor actor, uint actionUid){


			// The list is static and shared by every instance, so it is emptied before each query.
			targets.Clear ();
			BattleManager.Instance.TargetSelector.AddTo (actor, DB.Instance.BattleActionParam.get_main_to (actionUid), false, targets);
			for (int i = 0; i < targets.Count; ++i) {
				if (IsDeserveHeal (targets [i])) {
					return true;
				}
			}
			return false;
		}

		bool IsDeserveHeal ( Actor actor){
			if (actor == null) {
				return false;
			}
			if (actor.IsKnockOut) {
				return false;
			}
			brivovio.TBFixedDecimal borderHPRate = DB.Instance.CommonKeyValue.FixedValue( 20024);


			// The comparison is strict: with a border of 0.5, a target at exactly 0.5 HP rate does
			// not count.
			return borderHPRate > actor.CurrentSpec.Core.HPRate;
		}

		private static List<Actor> targets = new List<Actor>( 10 );
	}
}
