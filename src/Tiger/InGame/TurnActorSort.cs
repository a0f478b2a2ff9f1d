/*
 * Orders actors for a turn: higher reload first, then lower team index, then lower team id. Null
 * actors compare as equal.
 */
using System;
using System.Collections.Generic;

namespace Tiger.InGame {
	public class TurnActorSort {
		public void Sort(System.Collections.Generic.List<Actor> sortOf) {
			if(null == sortOf) {
				return;
			}

			// List.Sort is not stable, so actors equal on all three keys may come out in any
			// order.
			sortOf.Sort(CalculateOrder);
		}

		private static int CalculateOrder(Actor a, Actor b) {
			if(null == a || null == b) {
				return 0;
			}

			// ソート優先度
			// 1. リロードの高い順に並べ替える（ATB準拠）
			// 2. チーム内のインデックス順
			// 3. ID

			int order = OrderByReloadDescending(a, b);
			if(0 != order) {
				return order;
			}

			order = OrderByTeamIndex(a, b);
			if(0 != order) {
				return order;
			}

			order = OrderByTeamID(a, b);
			return order;
		}
	
		private static int OrderByReloadDescending(Actor a, Actor b) {
			if(null == a || null == b) {
				return 0;
			}
			// Example: a reload of 5 for a and 8 for b gives 3, so b sorts before a.
			return (BattleCalculator.CalculateReload(b) - BattleCalculator.CalculateReload(a)).GetInt();
		}
		private static int OrderByTeamIndex(Actor a, Actor b) {
			if(null == a || null == b) {
				return 0;
			}
			return (a.JoinTeam.teamIndex - b.JoinTeam.teamIndex);
		}
		private static int OrderByTeamID(Actor a, Actor b) {
			if(null == a || null == b) {
				return 0;
			}
			return (int)(a.JoinTeam.teamId) - (int)(b.JoinTeam.teamId);
		}
	}
}
