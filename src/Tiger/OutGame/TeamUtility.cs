/*
 * Edits and checks a team's card slots and tank. It places or swaps a card, sets a tank and clears
 * slots beyond its seats, drops cards whose card_id repeats another card's card_id, prevCardID or
 * nextCardID, and reports whether a team changed or is valid. The editing methods take the team by
 * ref. SetCard and ExceptDuplicatedCard work on a Team.Clone result and reassign the caller's
 * reference only when that result passes IsNotDuplicatedCardId or the leader-and-tank checks,
 * while SetTank writes to the given team. The Is... methods only return bools, and every method
 * returns early on a null team.
 */
using System;
using System.Collections.Generic;

namespace Tiger.OutGame {
	public static class TeamUtility {
		/// <summary>
		/// 指定されたカードを指定された番号に挿入します。
		/// </summary>
		/// <param name="team"></param>
		/// <param name="selectedCard"></param>
		/// <param name="switchedCardIndex"></param>
		public static void SetCard(ref Team team, Card selectedCard, int switchedCardIndex) {
			if (team == null || team.card == null || switchedCardIndex < 0) {
				return;
			}

			var newTeam           = Team.Clone(team);
			var existsCardIndex   = -1;
			// If the chosen card is already in the team, the two slots trade places: with A in
			// slot 0 and B in slot 2, SetCard(ref team, B, 0) leaves B in slot 0 and A in slot 2.
			// Otherwise the slot is simply overwritten, and a null selectedCard empties it.
			if (selectedCard != null && newTeam.ExistsCard(selectedCard.id, out existsCardIndex)) {
				if (existsCardIndex < 0) {
					return;
				}
				var tmp = newTeam.card[switchedCardIndex];
				newTeam.card[switchedCardIndex] = selectedCard;
				newTeam.card[existsCardIndex] = tmp;
			}
			else {
				newTeam.card[switchedCardIndex] = selectedCard;
			}

			// If two slots now share an id, the method returns before reassigning, so the caller's
			// reference stays as it was.
			if (!IsNotDuplicatedCardId(newTeam)) {
				return;
			}

			team = newTeam;
		}

		public static void SetTank(
			ref Team team,
			Tank     selectedTank
			)
		{
			if (team == null) {
				return;
			}

			// Unlike SetCard, this assigns straight onto the passed team. A null tank counts as
			// zero seats, so RemoveCapacityOverCard then empties the slots from index 0 whenever
			// safeCard holds any card.
			team.tank = selectedTank;
			RemoveCapacityOverCard(ref team);
		}

		/// <summary>
		/// 車両によって乗れなくなったカードを削除します
		/// </summary>
		/// <param name="team"></param>
		private static void RemoveCapacityOverCard(ref Team team) {
			if (team == null) {
				return;
			}

			var removeStart = 0;
			// With a 3-seat tank and 5 cards in safeCard, removeStart is 3 and card[3] onward is
			// set to null; with 3 or fewer cards nothing is cleared.
			if (!IsFallenInTankSeat(team, out removeStart)) {
				Array.Clear(team.card, removeStart, team.card.Length - removeStart);
			}
		}

		#region 遷移を跨いで保持されているチーム情報から
		#region  重複したカードを含んでいないかしらべて除外します

		/// <summary>
		/// 重複したカードを除外します
		/// ここで言う重複したカードは
		/// 前後のカードIDが同じカードを指しています
		/// </summary>
		/// <param name="team"></param>
		public static void ExceptDuplicatedCard(ref Team team) {
			if (team == null || team.card == null) {
				return;
			}

			var newTeam        = Team.Clone(team);
			// Maps each registered card_id, and the prevCardID and nextCardID of the card that
			// registered it, to that card's slot, so a later card whose card_id matches any of
			// those keys counts as a duplicate.
			var uidIndexTable  = new Dictionary<uint, int>();
			var tableIndex     = 0;
			var exceptionIndex = 0;
			for (var i = 0; i < newTeam.card.Length; i++) {
				var card = newTeam.card[i];
				if (card == null || card.card_id == 0) {
					continue;
				}

				if (uidIndexTable.TryGetValue(card.card_id, out tableIndex)) {  // 見つかった
					var tableCard = newTeam.card[tableIndex];
					// The stored card wins ties and always wins when it is the leader; otherwise
					// the stronger current card takes over. Example: slot 0 holds id 5 with
					// nextCardID 6 and TotalPower 100, and slot 2 holds id 6 with TotalPower 120.
					// Id 6 maps to slot 0 and 100 < 120, so slot 0 is emptied and keys 5 and 6 now
					// point to slot 2.
					if (tableCard == newTeam.Leader || tableCard.TotalPower >= card.TotalPower)   // 重複：テーブルのカード≧だから今のカードを除外する
					{
						exceptionIndex = i;
					}
					else {  // 重複：テーブルのカード＜だからインデックスを入れ替える
						exceptionIndex            = tableIndex;
						// Keys left over from the excluded card follow the card that replaces it.
						foreach (var key in new List<uint>(uidIndexTable.Keys)) {
							if (uidIndexTable[key] == tableIndex) {
								uidIndexTable[key] = i;
							}
						}
						uidIndexTable[card.card_id] = i;
						if (card.nextCardID != 0) {
							uidIndexTable[card.nextCardID] = i;
						}

						if (card.prevCardID != 0) {
							uidIndexTable[card.prevCardID] = i;
						}
					}

					// Empties whichever slot lost.
					newTeam.card[exceptionIndex] = null;
				}
				else {  // 登録
					// A prev or next id that is already a key, for example when one card's next id
					// matches another card's prev id, is pointed at this card.
					uidIndexTable.Add(card.card_id, i);
					// 前後も登録する
					if (card.nextCardID != 0) {
						uidIndexTable[card.nextCardID] = i;
					}

					if (card.prevCardID != 0) {
						uidIndexTable[card.prevCardID] = i;
					}
				}
			}

			// The cleaned team is kept only if a main team still has both a leader and a tank, or
			// a non-main team has both or neither; otherwise the caller's team is left as it was.
			if (newTeam.isMain) {
				if (!IsSetBothLeaderAndTank(newTeam)) {
					return;
				}
			}
			else {
				if (!IsSetOrNotBothLeaderAndTank(newTeam)) {
					return;
				}
			}

			team = newTeam;
		}
		#endregion
		#endregion

		#region 遷移を跨いで保持されているチーム情報 OR チームが変更されているかを調べます

		/// <summary>
		/// チームが変更されているかを調べます
		/// </summary>
		/// <param name="before"></param>
		/// <param name="after"></param>
		/// <returns></returns>
		public static bool HasBeenChangedTeam(Team before, Team after) {
			// Missing data on either side counts as a change.
			if (before == null || after == null) {
				return true;
			}

			var curCard  = before.card;
			var lastCard = after.card;
			if (curCard == null || lastCard == null) {
				return true;
			}

			// Slots are compared position by position by id over before's length, so the same
			// cards in a different order count as a change.
			for (var i = 0; i < curCard.Length; i++) {
				if (curCard[i] == null && lastCard[i] == null) {
					continue;
				}

				if (curCard[i] == null || lastCard[i] == null || curCard[i].id != lastCard[i].id) {
					return true;
				}
			}

			var curTank  = before.tank;
			var lastTank = after.tank;
			// With all cards matching, the tanks decide, again by id; two null tanks count as
			// unchanged.
			if (curTank == null && lastTank == null) {
				return false;
			}

			if (curTank == null || lastTank == null || curTank.id != lastTank.id) {
				return true;
			}

			return false;
		}
		#endregion

		#region チーム編成内のカードの状態を調べます
		#region 重複したIDを含んでないか
		/// <summary>
		/// 重複したIDを含んでないか
		/// </summary>
		/// <param name="team"></param>
		/// <returns></returns>
		public static bool IsNotDuplicatedCardId(Team team) {
			if (team == null || team.card == null) {
				return false;
			}

			// Compares id, not card_id, and skips empty slots; the first repeat returns false at
			// once.
			var idlist = new List<long>();
			for (int i = 0; i < team.card.Length; i++) {
				var card = team.card[i];
				if (card == null) {
					continue;
				}

				if (!idlist.Contains(card.id)) {
					idlist.Add(card.id);
				}
				else {
					return false;
				}
			}

			return true;
		}
		#endregion
		#endregion

		#region チーム編成内でリーダーと車両がセットされているかを調べます
		public static bool IsSetBothLeaderAndTank(Team team) {
			if (team == null) {
				return false;
			}

			// Fails for any team whose isMain is false, even one with both a leader and a tank
			// set.
			if (!team.isMain) {
				return false;
			}

			if (team.Leader == null || team.tank == null) {
				return false;
			}

			return true;
		}

		public static bool IsSetOrNotBothLeaderAndTank(Team team) {
			if (team == null) {
				return false;
			}

			var b1 = team.Leader != null;
			var b2 = team.tank != null;
			// True when both are set or neither is.
			if (b1 != b2) {
				return false;
			}

			return true;
		}
		#endregion

		#region カードが車両の席が足りてるかを調べます
		public static bool IsFallenInTankSeat(
			Team team,
			out int capacityOverCardIndexMin
		) {
			if (team == null || team.safeCard == null) {
				capacityOverCardIndexMin = -1;
				return false;
			}

			// The out value is the tank's seat count, or 0 without a tank, and it is also the
			// first slot index over capacity. The result is true when the seats cover safeCard's
			// count: seat 4 with 3 cards gives true, while seat 2 with 3 cards gives false and an
			// out value of 2.
			capacityOverCardIndexMin = team.tank != null ? team.tank.seat : 0;
			bool isFallen = capacityOverCardIndexMin >= team.safeCard.Count;
			return isFallen;
		}

		public static bool IsFallenInTankSeat(Team team) {
			if (team == null || team.safeCard == null) {
				return false;
			}

			var capacityOverCardIndexMin = 0;
			// Same check with the out value discarded.
			return IsFallenInTankSeat(team, out capacityOverCardIndexMin);
		}
		#endregion

		#region 編成内のカードが卒業された過去のuidのカードを含んでいないか
		public static bool IsNotDuplicatedCardInfoUid(Team team) {
			if (team == null || team.safeCard == null) {
				return false;
			}

			var flag         = true;
			var cardInfoUids = new List<uint>();
			// Unlike ExceptDuplicatedCard, this only reports: it keeps scanning after a match and
			// removes nothing. Only a card's own card_id is checked against the ids registered by
			// earlier cards, which include their prev and next ids.
			for (var i = 0; i < team.safeCard.Count; i++) {
				var card = team.safeCard[i];
				if (card == null) {
					continue;
				}

				if (cardInfoUids.Contains(card.card_id)) {
					flag = false;
				}
				else {
					cardInfoUids.Add(card.card_id);
					if (card.prevCardID != 0) {
						cardInfoUids.Add(card.prevCardID);
					}

					if (card.nextCardID != 0) {
						cardInfoUids.Add(card.nextCardID);
					}
				}
			}

			return flag;
		}
		#endregion
	}
}
