/*
 * Picks an effect argument index for a battle action from its category, main action and target
 * pattern. SelectIndex reads the action parameter tables and has SelectActionDefUidFromSubCommands
 * find the highest-priority recognized effect action. That action replaces the main one only when
 * the main target pattern is 0 or 1. SelectArgValue maps the result to a value from 10 to 18, and
 * SelectIndex subtracts 10 to give 0 to 8.
 */
using UnityEngine;
using DBaccessor;

namespace Tiger.InGame {
	public static class TankEventCategoryArgSelector {
		public static uint SelectIndex(uint actionParamUid) {
			var actionParam = DB.Instance.BattleActionParam;
			var target = DB.Instance.BattleTargetDef;
			int targetIndex = -1; // SelectActionDefUidFromSubCommandsの処理で使うインデックス.
			uint category = actionParam.get_category(actionParamUid);
			uint actionDef = actionParam.get_main_action(actionParamUid);
			uint actionDefUid = actionDef;

			// actionDefUidを上書きしながら、どの効果が発動したものかを推測していく.

			// 解析エフェクトからの抽出 ※SubCommandsが複数の場合、優先度で絞る.
			uint subActionDefUid	= SelectActionDefUidFromSubCommands(actionParamUid, ref targetIndex);
			uint targetPattern		= 0;
			targetPattern			= target.get_pattern(actionParam.get_main_to(actionParamUid));

			if (0 != subActionDefUid) {
				if (targetPattern == 0 || targetPattern == 1) {
					targetPattern	= target.get_pattern(actionParam.get_effects_to(actionParamUid, targetIndex));
					actionDefUid	= subActionDefUid;
				}
			}

			// Example: a beam category with target pattern 2 gives 16, so the index is 6. A
			// category other than beam or shell with action 215 gives 14, so the index is 4.
			return SelectArgValue(category, actionDefUid, targetPattern) - 10;
		}

		private static uint SelectActionDefUidFromSubCommands(uint actionParamUid, ref int targetIndex) {
			var actionParam = DB.Instance.BattleActionParam;
			targetIndex = -1;
			uint subActionDefUid = 0;

			// 結果データで参照しうるアクションデフィニション.
			for (int i = 0; i < FilteredActionDefUid.Length; ++i) {
				subActionDefUid = actionParam.get_effects_action(actionParamUid, i);
				switch (subActionDefUid) {
				case 316u:
				case 215u:
				case 216u:
					FilteredActionDefUid[i] = subActionDefUid;
					// The short-circuit keeps a targetIndex of -1 from indexing the array. A later
					// match replaces the chosen one when the earlier priority number is larger, so
					// 215 at slot 0 is replaced by 316 at slot 1 (1 - 0 > 0).
					if (-1 >= targetIndex		|| // 最初に検出した場合.
						OrderByActionDefPriority(	// 優先度で分岐.
							FilteredActionDefUid[targetIndex],
							FilteredActionDefUid[i]) > 0) {
						targetIndex = i;
					}
						break;
				}
			}

			// Only slots written during this call can be chosen, so values left in the shared
			// static array by earlier calls are never returned.
			return (-1 < targetIndex) ? FilteredActionDefUid[targetIndex] : 0;
		}

		private static int OrderByActionDefPriority(uint x, uint y) {
			return GetActionDefPriority(x) - GetActionDefPriority(y);
		}
		private static int GetActionDefPriority(uint actionDefUid) {
			switch (actionDefUid) {
			case 316u	: return 0;
			case 215u	: return 1;
			case 216u	: return 2;
			}

			return int.MaxValue; // 見つからない場合は最大値を.
		}

		// アクションデフと対象、カテゴリからEffectMakerに設定する値を決める.
		private static uint SelectArgValue(
			uint categoryUid,
			uint actionDefUid,
			uint targetPatternUid) {
			// 対象で決まる場合、先にそっちを参照する.
			if (categoryUid == 3/*beam*/ || categoryUid == 2/*shell*/) {
				switch (targetPatternUid) {
				case 4	: return 18;
				case 2	: return 16;
				case 17	: return 17;
				}

				// 上記に当てはまらない条件を再度検索する条件.
				if (actionDefUid == 316u) {
					return 13;
				}
				// それ以外は、カテゴリで決める.
				else {
					if (categoryUid == 3/*beam*/) {
						return 12; // ビームで固定.
					}
					else if (categoryUid == 2/*shell*/) {
						return 11; // 砲弾で固定.
					}
				}
			}

			else if (actionDefUid == 215u)  {
				return 14;
			}
			else if (actionDefUid == 216u) {
				return 15;
			}

			// 通常攻撃そのまま.
			return 10;
		}

		private static uint[] FilteredActionDefUid = new uint[3]; // アクションデフ配列(絞り込み後に使用)
	}
}
