/*
 * Holds one deck as an array of teams plus a formation ID, and can be built from server data, by
 * shallow copy or by deep Clone. Static helpers work on the whole roster in PlayerStatus.current.
 * ClearAll wipes each card's and tank's note and each card's position, CommitTeam writes placement
 * notes back, and CommitAll runs both over every deck. CardUnitNumber and TankUnitNumber scan the
 * arranged deck first and then the deck list, keeping the first position found for each ID as both
 * a text key and a packed number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;

namespace Tiger.OutGame
{
    using Message = global::Message.MessageManager;
    /// <summary>
    /// デッキのチーム情報
    /// </summary>
    public class Deck
    {
        // デッキ数
        public int number;

        /// <summary>
        /// Starts at 1 under every constructor; only the copy constructor and Clone overwrite it.
        /// </summary>
        public uint formationId = 1;

        public const int TEAM_MAX = 5;

        /// <summary>
        /// Sized to TEAM_MAX here, but the server-data constructor replaces it with an array as
        /// long as the received team list.
        /// </summary>
        public Team[] team = new Team[TEAM_MAX];

        public Deck()
        {
            formationId = 1;
            for(int i = 0; i < team.Length; ++i)
            {
                team[i] = new Team();
            }
        }

        public Deck(NwoDeck data)
        {
            // deck_id is 1-based: it becomes the deck number and each team's deck_number, and
            // deck_id - 1 is the slot passed to PlayerStatus, so deck_id 3 writes slot 2.
            number = data.deck_id;
            team = data.team_list.Select(a => new Team(a)).ToArray();
            team.ForEach(t => t.deck_number = data.deck_id);
            PlayerStatus.current.SetDeckTeam(data.deck_id - 1, team);
        }

        public Deck(Deck other)
        {
            number = other.number;
            formationId = other.formationId;
            // Copies only references into the five-slot array, so both decks share the same Team
            // objects; Clone gives independent teams.
            other.team.CopyTo(team, 0);
        }

        public static Deck Clone(Deck source)
        {
            if (source == null)
                return null;

            // Starting from new Deck() gives five fresh teams, so any slot past the source's team
            // count stays an empty Team rather than null, while the source's slots get Team.Clone
            // copies.
            var data = new Deck();
            data.number = source.number;
            data.formationId = source.formationId;

            for (int i = 0; i < source.team.Length; ++i)
            {
                data.team[i] = Team.Clone(source.team[i]);
            }

            return data;
        }

        public override string ToString()
        {
            return string.Format("Deck[{0}, leader={1}, Tank={2}, {3}]", number, DeckLeader.Leader, DeckLeader.tank, TotalPower);
        }

        public int TotalPower
        {
            get
            {
                var totalPower = 0;
                for (var i = 0; i < team.Length; ++i)
                {
                    var holder = team[i];
                    if (holder == null)
                        continue;
                    totalPower += holder.TotalPower;
                }
                return totalPower;
            }
        }

        public Team DeckLeader
        {
            // The first team is treated as the deck leader; ToString reads its leader and tank.
            get { return team[0]; }
        }

        public static DBaccessor.FORMATIONINFO GetFormationInfo(uint id)
        {
            return DBaccessor.DB.Instance.FormationInfo[id];
        }

        public DBaccessor.FORMATIONINFO FormationInfo
        {
            get { return GetFormationInfo(formationId); }
        }

        public string formationName
        {
            get { return Message.Instance.GetMessage(FormationInfo.name_id); }
        }

        /// <summary>
        /// デッキに編成されているカードを返す
        /// </summary>
        public Card[] AllCard
        {
            get
            {
                // Returns null only when the team array itself is null. Null teams, null card
                // arrays and null cards are all dropped, so the result may be empty.
                if (team == null)
                    return null;

                var cards = new List<Card>();

                for (var i = 0; i < team.Length; ++i)
                {
                    if (team[i] == null) continue;
                    if (team[i].card == null) continue;
                    cards.AddRange(team[i].card);
                }
                cards.RemoveAll(card => card == null);

                return cards.ToArray();
            }
        }

        /// <summary>
        /// デッキに編成されているチャンクの配列を返す
        /// </summary>
        public Tank[] AllTank
        {
            get
            {
                // Same rules as AllCard, with at most one tank per team.
                if (team == null)
                    return null;

                var tanks = new List<Tank>();
                for (var i = 0; i < team.Length; ++i)
                {
                    if (team[i] == null) continue;
                    if (team[i].tank == null) continue;
                    tanks.Add(team[i].tank);
                }
                return tanks.ToArray();
            }
        }

        /// <summary>
        /// 必要
        /// </summary>
        public static void ClearAll()
        {
            // Resets every owned tank and card, including ones in no deck, so the following commit
            // writes onto a blank roster.
            PlayerStatus.current.tankList.ForEach(tank => tank.note = string.Empty);
            PlayerStatus.current.cardList.ForEach(card =>
            {
                card.note = string.Empty;
                card.pos = 0;
            });
        }

        /// <summary>
        /// 自デッキ編成を全体に反映する(不要)
        /// </summary>
        public void Commit()
        {
            UnityEngine.Debug.Log("Commit: " + number);
            //清算する
            ClearAll();
            // Since ClearAll has just blanked the whole roster, only this deck's cards and tanks
            // carry notes afterwards.
            team.ForEach(a =>
            {
                //次最新を書き込む
                CommitTeam(a);
            });
        }

        /// <summary>
        /// 最新自分デッキ編成を全体に反映する
        /// </summary>
        public static void CommitAll()
        {
            // When a card sits in several decks, the deck processed last in deckList leaves its
            // note and position.
            UnityEngine.Debug.Log("CommitAll: " + PlayerStatus.current.deckList.Count);
            //清算する
            ClearAll();
            //次最新を書き込む
            PlayerStatus.current.deckList.ForEach(deck => deck.team.ForEach(CommitTeam));
        }

        /// <summary>
        /// 最新自分デッキ編成を全体に反映する
        /// UnitNumberも更新する
        /// </summary>
        /// <param name="team"></param>
        private static void CommitTeam(Team team)
        {
            //カードを編成
            for (var pos = 0; pos < team.card.Length; ++pos)
            {
                var card = team.card[pos];
                if (card == null) continue;
                // Positions count down from the array length: with three slots, index 0 gets pos 3
                // and index 2 gets pos 1, while the note uses the 1-based slot pos + 1.
                card.pos = team.card.Length - pos;
                card.note = Message.Instance.GetMessage(13040, team.number, pos + 1);
            }

            //チャンクを編成
            if (team.tank != null)
            {
                team.tank.note = Message.Instance.GetMessage(13041, team.number);
            }
        }

        /// <summary>
        /// 指定したカードがデッキに編成されているのか検証
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool ExistsCard(long id, out Team team)
        {
            // An ID of 0 never matches; otherwise the first non-null team holding the card comes
            // back through team, or null when none does.
            if(0 == id)
            {
                team = null;
                return false;
            }

            team = this.team.Find(t => null != t && t.ExistsCard(id));
            return null != team;
        }

        /// <summary>
        /// 指定したチャンクがデッキに編成されているのか検証
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool ExistsTank(long id, out Team team)
        {
            if (0 == id)
            {
                team = null;
                return false;
            }

            team = this.team.Find(t => null != t && t.ExistsTank(id));
            return null != team;
        }

        /// <summary>
        /// カードを置き換える
        /// </summary>
        /// <param name="before"></param>
        /// <param name="after"></param>
        public static void ReplaceCard(Card before, Card after)
        {
            UnityEngine.Debug.LogFormat("ReplaceCard: {0}, {1}", before, after);
            // Applies to every team in PlayerStatus.current.teamList, not only one deck's.
            PlayerStatus.current.teamList.ForEach(a => a.ReplaceCard(before, after));
        }

        /// <summary>
        /// カードが編成されている位置をカードIDをキー値として返す
        /// </summary>
        /// <returns></returns>
        public static Dictionary<long, string> CardUnitNumber()
        {
            // Every card is reset first, so cards found in no deck end with unitNumber 0.
            PlayerStatus.current.cardList.ForEach(a => a.unitNumber = 0);

            var unitNumber = new Dictionary<long, string>();

            var deck = PlayerStatus.current.arrangedDeck;
            if (null != deck) {
                // The arranged deck is scanned before the saved decks, so its positions win for a
                // card that is also in a saved deck.
                CardUnitNumberDeck(deck, unitNumber);
            }

            for (var i = 0; i < PlayerStatus.current.deckList.Count; ++i)
            {
                deck = PlayerStatus.current.deckList[i];
                if (null == deck) continue;
                CardUnitNumberDeck(deck, unitNumber);
            }

            return unitNumber;
        }

        private static void CardUnitNumberDeck(Deck deck, Dictionary<long, string> unitNumber)
        {
            for (var j = 0; j < deck.team.Length; ++j)
            {
                var team = deck.team[j];
                if (null == team) continue;

                for (var k = 0; k < team.card.Length; ++k)
                {
                    var card = team.card[k];
                    if (null == card) continue;
                    // The first position seen for a card ID is kept. For example, deck 2, team
                    // index 3 and slot index 0 give the text 2-4-1 and unitNumber 2*100 + 4*10 + 1
                    // = 241.
                    if (unitNumber.ContainsKey(card.id)) continue;
                    unitNumber.Add(card.id, string.Format("{0}-{1}-{2}", deck.number, j + 1, k + 1));
                    card.unitNumber = deck.number * 100 + (j + 1) * 10 + (k + 1);
                }
            }
        }

        /// <summary>
        /// チャンクが編成されている位置をチャンクIDをキー値として返す
        /// </summary>
        /// <returns></returns>
        public static Dictionary<long, string> TankUnitNumber()
        {
            PlayerStatus.current.tankList.ForEach(a => a.unitNumber = 0);

            var unitNumber = new Dictionary<long, string>();

            var deck = PlayerStatus.current.arrangedDeck;
            if (null != deck) {
                TankUnitNumberDeck(deck, unitNumber);
            }

            for (var i = 0; i < PlayerStatus.current.deckList.Count; ++i)
            {
                deck = PlayerStatus.current.deckList[i];
                if (null == deck) continue;
                TankUnitNumberDeck(deck, unitNumber);
            }

            return unitNumber;
        }

        private static void TankUnitNumberDeck(Deck deck, Dictionary<long, string> unitNumber)
        {
            for (var j = 0; j < deck.team.Length; ++j)
            {
                var team = deck.team[j];
                if (null == team) continue;

                var tank = team.tank;
                if (null == tank) continue;
                if (unitNumber.ContainsKey(tank.id)) continue;
                unitNumber.Add(tank.id, string.Format("{0}-{1}", deck.number, j + 1));
                // Tanks use the same packing with no slot digit: deck 2 and team index 3 give 2-4
                // and 240.
                tank.unitNumber = deck.number * 100 + (j + 1) * 10;
            }
        }
    }
}
