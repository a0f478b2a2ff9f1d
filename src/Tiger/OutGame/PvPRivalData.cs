/*
 * Builds a sortable rival entry from a network friend-deck record. It converts the friend info
 * into a Player, copies five team slots into a new Deck and caches that deck's total power.
 * GetSorter turns a sort name into a Comparison for the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Caltenex.WebNetwork;
using NetConvert = Caltenex.WebNetwork.NetConvert;

namespace Tiger.OutGame {
    public class PvPRivalData : SortHandler<PvPRivalData> {
        public Friend Player { get; private set; }
        public Deck Deck { get; private set; }
        public int TotalPower { get; private set; }

        /// <summary>
        /// A null record returns early, leaving Player and Deck null and TotalPower zero.
        /// </summary>
        public PvPRivalData(NwoFriendDeck data) {
            if(data == null) {
                return;
            }
            Player = NetConvert.Convert(data.friend_info, false);
            Deck = new Deck();
            // Exactly five slots are read, so team_list must hold at least five entries; empty
            // slots stay null in the deck.
            for(int i = 0; i < 5; i++) {
                var team = data.team_list[i];
                Deck.team[i] = team == null ? null : new Team(team);
            }
            TotalPower = Deck.TotalPower;
        }

        public override string ToString() {
            return string.Format("PvPRivalData: Player:{0}, Deck:{1}, TotalPower:{2}", Player, Deck, TotalPower);
        }
        static Dictionary<string, Comparison<PvPRivalData>> comparisons = new Dictionary<string, Comparison<PvPRivalData>>() {
            {"TotalPower", SortByTotalPower},
        };
        static int SortByTotalPower(PvPRivalData a, PvPRivalData b) {
            // Ascending by power: 300 against 500 gives -200, so the weaker rival comes first.
            return a.TotalPower - b.TotalPower;
        }

        public override Comparison<PvPRivalData> GetSorter(string sortName, bool isDescending) {
            // An empty or unregistered name yields null instead of a comparison.
            if(string.IsNullOrEmpty(sortName) || !comparisons.ContainsKey(sortName)) {
                return null;
            }
            var orig = comparisons[sortName];
            // Descending swaps the arguments, so 500 now sorts before 300.
            return isDescending ? (a, b) => orig(b, a) : orig;
        }
    }
}
