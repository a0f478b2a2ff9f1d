/*
 * Static helpers that edit and check a Deck, whose team array holds Team entries with card slots
 * and a tank. SetCard and SetTank work on a copy of the deck and apply a placement or swap to it
 * through TeamUtility. They assign the copy back through the ref parameter only after a
 * duplicate-id check over the whole deck passes, so a rejected edit leaves the caller's reference
 * as it was. ExceptDuplicatedCard also works on a copy but always assigns it back, while
 * DissolutionDeck clears teams in place on the deck it is given. The remaining methods only read
 * the deck, walking deck.team and combining per-team TeamUtility results.
 */
using System;
using System.Collections.Generic;

namespace Tiger.OutGame
{
    /// <summary>
    /// デッキの便利メソッドを持つクラス
    /// </summary>
    public static class DeckUtility
    {
        /// <summary>
        /// 全てのデッキをクリアする
        /// </summary>
        /// <param name="currentDeck">現在のデッキ</param>
        public static void DissolutionDeck(ref Deck currentDeck)
        {
            if (currentDeck == null)
            {
                return;
            }

            // The ref is never reassigned here; each non-null team of the existing Deck object is
            // cleared in place.
            for (int index = 0; index < currentDeck.team.Length; index++)
            {
                if (currentDeck.team[index] != null)
                {
                    currentDeck.team[index].Clear();
                }
            }
        }

        /// <summary>
        /// 所属チーム内もしくは他デッキから カードを対象のポジションに嵌める
        /// 他デッキや未所属カードであればカード同士の交換
        /// 所属チーム内同士であれば、移動
        /// </summary>
        /// <param name="deck"></param>
        /// <param name="teamIndex"></param>
        /// <param name="pos"></param>
        /// <param name="switchedCard">(入力時-選択中の子供)脱着される子供</param>
        /// <param name="selectedCard">(入力時-前のチームにいる子供)and(入力時-カーソルが当たってる子供)はめ込まれる子供</param>
        public static void SetCard(ref Deck deck, int teamIndex, Team.EditPosision pos, Card switchedCard, Card selectedCard)
        {
            // A negative team index or the None position gives no target slot, so the call does
            // nothing.
            if (deck == null || deck.team == null ||
                teamIndex < 0 || pos == Team.EditPosision.None)
            {
                return;
            }

            // All edits go to tempDeck, and deck is replaced only at the end after the duplicate
            // check, so every early return leaves the caller's reference unchanged.
            Deck tempDeck = new Deck(deck);
            Team selectedTeam = tempDeck.team[teamIndex];
            if (selectedTeam == null)
            {
                return;
            }

            // 不正に誰もいない場所にはセットしない
            // ただし最初に選ばれたのが、子供がいない状態ならOK
            bool isSwitchedNotNull = switchedCard != null;
            // A missing switched card is represented by id 0, which the occupied-slot check below
            // compares against.
            long switchedCardId = isSwitchedNotNull == true ? switchedCard.id : 0;
            // editPos is the array index into Team.card for the target position.
            int editPos = Team.EditPositionExtention.PositionToInt(pos);

            // もし変更元に操作しようとした子供がいなかったら変更不可
            if (isSwitchedNotNull == true &&
                selectedTeam.ExistsCard(switchedCardId) == false)
            {
                return;
            }

            // 変更先のCardIdが違う場合は不正と判断する
            if (selectedTeam.card[editPos] != null &&
                selectedTeam.card[editPos].id != switchedCardId)
            {
                // Reached when the target slot holds a card other than switchedCard; with
                // switchedCard null (id 0), any card whose id is not 0 in that slot blocks the
                // edit.
                return;
            }


            // 変更先に既に子供がいた場合、
            // その交換元の場所へはめ込む
            bool isSelectedNotNull = selectedCard != null;
            // selectedCardId falls back to 0 when nothing is selected, but the && below
            // short-circuits first, so ExistsCard is not called in that case.
            long selectedCardId = isSelectedNotNull == true ? selectedCard.id : 0;
            Team modifiedTeam = null;
            // When the selected card already sits in some team of the deck, modifiedTeam is that
            // team and the edit becomes a swap; otherwise the else branch places the card
            // directly.
            if (isSelectedNotNull == true && tempDeck.ExistsCard(selectedCardId, out modifiedTeam))
            {
                if (modifiedTeam == null)
                {
                    return;
                }

                // modifiedPosition is the slot the selected card is leaving, which receives
                // switchedCard when the two teams differ.
                int modifiedPosition = modifiedTeam.IndexOfCard(selectedCardId);
                if (modifiedPosition < 0)
                {
                    return;
                }

                // 変更先にカーソルを合わせた子供を代入
                TeamUtility.SetCard(ref selectedTeam, selectedCard, editPos);
                tempDeck.team[teamIndex] = selectedTeam;
                // Teams are compared by number. Example: card 7 in team 1 slot 2 is placed on team
                // 0 slot 1, which holds card 3; team 0 slot 1 gets card 7 and team 1 slot 2 gets
                // card 3. Within one team, only the target slot is set at this level.
                if (selectedTeam.number != modifiedTeam.number)
                {
                    // 異なるチームの場合
                    TeamUtility.SetCard(ref modifiedTeam, switchedCard, modifiedPosition);
                    // modifiedTeam is stored at its own deck index, which can differ from
                    // teamIndex.
                    tempDeck.team[modifiedTeam.IndexOfDeck] = modifiedTeam;
                }
            }
            else
            {
                // Reached when nothing is selected or the selected card is in no team of the deck;
                // selectedCard, possibly null, goes straight into the target slot and no other
                // slot changes.
                TeamUtility.SetCard(ref selectedTeam, selectedCard, editPos);
                tempDeck.team[teamIndex] = selectedTeam;
            }

            // サーバー想定チェック
            // カードIdが重複していたらデッキは代入しない
            if (IsNotDuplicatedCardId(tempDeck) == false)
            {
                return;
            }
            deck = tempDeck;
        }

        /// <summary>
        /// リーダー枠の母艦（スキル）修正とリフレッシュ
        /// </summary>
        /// <param name="deck"></param>
        /// <param name="teamIndex"></param>
        /// <param name="switchedTank"></param>
        /// <param name="selectedTank"></param>
        public static void SetTank(ref Deck deck, int teamIndex, Tank switchedTank, Tank selectedTank)
        {
            if (deck == null || deck.team == null || teamIndex < 0)
            {
                return;
            }

            // Same copy-then-commit pattern as SetCard: tempDeck must pass the tank-id duplicate
            // check before it replaces deck.
            Deck tempDeck = Deck.Clone(deck);
            Team selectedTeam = tempDeck.team[teamIndex];
            if (selectedTeam == null)
            {
                return;
            }

            // 不正に誰もいない場所にはセットしない
            // ただし最初に選ばれたのが、子供がいない状態ならOK
            bool isSwitchedNotNull = switchedTank != null;
            if (isSwitchedNotNull == true &&
                selectedTeam.Exists(switchedTank) == false)
            {
                return;
            }


            // selectedTankId is 0 when no tank is selected; the null test below keeps that 0 from
            // being looked up.
            long selectedTankId = selectedTank != null ? selectedTank.id : 0;
            Team modifiedTeam;
            // 母艦をはめ込む場合
            if (selectedTank != null && tempDeck.ExistsTank(selectedTankId, out modifiedTeam))
            {
                // The team reported by ExistsTank must actually hold that tank id, or the edit is
                // dropped.
                if (modifiedTeam == null ||
                    modifiedTeam.tank.id != selectedTankId)
                {
                    return;
                }

                // Swap: the target team takes selectedTank, and the team it came from takes
                // switchedTank, which may be null.
                TeamUtility.SetTank(ref selectedTeam, selectedTank);
                TeamUtility.SetTank(ref modifiedTeam, switchedTank);
            }
            // 何もはめ込まない場合もしくは置き換えの場合
            else
            {
                // No tank is selected, or the selected tank belongs to no team; only the target
                // team's tank changes.
                TeamUtility.SetTank(ref selectedTeam, selectedTank);
            }

            // サーバー想定チェック
            // 母艦Idが重複していたらデッキは代入しない
            if (IsNotDuplicatedTankId(tempDeck) == false)
            {
                return;
            }
            deck = tempDeck;
        }

        /// <summary>
        /// リーダーを除く２次元目の子供のIdの重複を除外する
        /// </summary>
        /// <param name="deck"></param>
        public static void ExceptDuplicatedCard(ref Deck deck)
        {
            if (deck == null || deck.team == null)
            {
                return;
            }

            // Each non-null team is cleaned by TeamUtility and stored back. Nothing is validated
            // afterwards, so deck always ends up pointing at the copy.
            Deck tempDeck = Deck.Clone(deck);
            for (int index = 0; index < tempDeck.team.Length; index++)
            {
                Team team = tempDeck.team[index];
                if (team == null)
                {
                    continue;
                }

                TeamUtility.ExceptDuplicatedCard(ref team);
                tempDeck.team[index] = team;
            }
            deck = tempDeck;
        }

        /// <summary>
        /// バトルに回すデッキを変更したか
        /// </summary>
        /// <param name="before"></param>
        /// <param name="after"></param>
        /// <returns></returns>
        public static bool HasBeenChangedDeck(Deck before, Deck after)
        {
            // A missing deck or a missing team array on either side counts as a change.
            if (before == null || after == null)
            {
                return true;
            }

            if (before.team == null || after.team == null)
            {
                return true;
            }

            // Teams are compared pairwise by index over the length of before's array, and the
            // first pair TeamUtility reports as changed ends the scan with true.
            for (int index = 0; index < before.team.Length; index++)
            {
                Team beforeTeam = before.team[index];
                Team afterTeam = after.team[index];
                if (TeamUtility.HasBeenChangedTeam(beforeTeam, afterTeam) == true)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// デッキ内のカードIdが重複しているかを調べる
        /// </summary>
        /// <param name="deck"></param>
        /// <returns></returns>
        public static bool IsNotDuplicatedCardId(Deck deck)
        {
            // Returns true when no card id repeats. A null deck or a null AllCard yields false,
            // which makes SetCard reject its edit.
            if (deck == null)
            {
                return false;
            }

            List<long> cardIdList = new List<long>();
            Card[] cards = deck.AllCard;
            if (cards == null)
            {
                return false;
            }

            // Null slots are skipped, so empty positions never count as duplicates. Example: ids
            // 4, null, 9, 4 return false at the second 4; an empty array returns true.
            for (int index = 0; index < cards.Length; index++)
            {
                Card card = cards[index];
                if (card == null)
                {
                    continue;
                }

                if (cardIdList.Contains(card.id) == false)
                {
                    cardIdList.Add(card.id);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// デッキ内の母艦Idが重複しているかを調べる
        /// </summary>
        /// <param name="deck"></param>
        /// <returns></returns>
        public static bool IsNotDuplicatedTankId(Deck deck)
        {
            if (deck == null)
            {
                return false;
            }

            // Same scan as IsNotDuplicatedCardId, over deck.AllTank; a false result makes SetTank
            // discard its edit.
            List<long> tankIdList = new List<long>();
            Tank[] tanks = deck.AllTank;
            if (tanks == null)
            {
                return false;
            }

            for (int index = 0; index < tanks.Length; index++)
            {
                Tank tank = tanks[index];
                if (tank == null)
                {
                    continue;
                }

                if (tankIdList.Contains(tank.id) == false)
                {
                    tankIdList.Add(tank.id);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// リーダー枠の子供と母艦が嵌め込まれているか
        /// </summary>
        /// <param name="deck"></param>
        /// <returns></returns>
        public static bool IsSetBothLeaderAndTankToDeckLeader(Deck deck)
        {
            if (deck == null)
            {
                return false;
            }

            // Only DeckLeader is checked; the other teams do not affect the result.
            if (TeamUtility.IsSetBothLeaderAndTank(deck.DeckLeader) == false)
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// リーダー以外すべての子供またはすべての母艦がセットされているか
        /// </summary>
        /// <param name="deck"></param>
        /// <returns></returns>
        public static bool IsSetOrNotBothLeaderAndTank(Deck deck)
        {
            if (deck == null)
            {
                return false;
            }
            // Every team must pass. Null entries are handed to TeamUtility rather than skipped, so
            // its handling of null decides the result for them.
            for (int index = 0; index < deck.team.Length; index++)
            {
                Team team = deck.team[index];
                if (TeamUtility.IsSetOrNotBothLeaderAndTank(team) == false)
                {
                    return false;
                }
            }
            return true;

        }
        
        /// <summary>
        /// 子供の移動等よってリーダー以外に子供又は母艦が配置できていない場合は
        /// そのチームの子供数は0となるため
        /// その数が設定値以下であるか
        /// </summary>
        /// <returns></returns>
        public static bool DoesNotHaveCapacityOver(Deck deck)
        {
            if (deck == null)
            {
                return false;
            }

            // Null teams are skipped, and the first team for which IsFallenInTankSeat is false
            // fails the whole deck.
            for (int index = 0; index < deck.team.Length; index++)
            {
                Team selectedTeam = deck.team[index];
                if (selectedTeam == null)
                {
                    continue;
                }
                if (TeamUtility.IsFallenInTankSeat(selectedTeam) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// デッキ内で同一チーム（１次元）の子供同士がCardInfoのUidが重複している場合
        /// </summary>
        /// <returns></returns>
        public static bool IsNotDuplicatedCardInfoUidInTheSameTeam(Deck deck)
        {
            if (deck == null)
            {
                return false;
            }

            // Uids are compared only within each team, so the same uid appearing in two different
            // teams still passes.
            for (int index = 0; index < deck.team.Length; index++)
            {
                Team team = deck.team[index];
                if (team == null)
                {
                    continue;
                }

                if (TeamUtility.IsNotDuplicatedCardInfoUid(team) == false)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
