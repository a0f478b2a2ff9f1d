/*
 * Fills a Deck automatically from the player's tanks and cards. SetAuto picks tanks by the
 * condition and sums their seat counts into a card capacity. It then picks that many non-clover
 * cards by the same condition, writes the tanks into five teams and spreads the cards across
 * seats. AssignByCondition serves both tanks and cards: items matching the requested attribute
 * come first, sorted by the preferred parameter, and non-matching items fill any remaining slots.
 */
using System.Linq;
using System.Collections.Generic;

namespace Tiger.OutGame
{

	/// <summary>
	/// バトルラインナップの自動編成ロジック
	/// </summary>
	public static class AutoDeckDirector
	{
		/// <summary>
		/// 自動編成の条件構造体
		/// </summary>
		public struct AutoDeckCondition
		{
			/// <summary>
			/// Oによる大人数連合の場合の固定数値：隊長のみ
			/// </summary>
			public const int ASSIGN_TANK_NUM_FOR_MULTI = 1;


			public enum PreferredParameter
			{
				TotalPower,
				Attack,
				Defense,

				Default = TotalPower,
			}


			public enum AssignLogicType
			{
				// 均等に割り振る
				Evenly,
				// OOO連合用に隊長を先に取るように割り振る
				ForMulti,

				Default = Evenly,
			}



			public AutoDeckCondition(uint attribute, PreferredParameter param, AssignLogicType assignType)
				: this()
			{
				this.Attribute = attribute;
				this.Parameter = param;
				this.AssignType = assignType;
			}



			public uint Attribute { get; private set; }

			public PreferredParameter Parameter { get; private set; }

			public AssignLogicType AssignType { get; private set; }


			public static AutoDeckCondition Default
			{
				get
				{
					return new AutoDeckCondition(0, PreferredParameter.Default, AssignLogicType.Default);
				}
			}
		}


		public static void SetAuto(ref Deck deck, AutoDeckCondition condition)
		{
			if (deck == null)
				return;

			PlayerStatus.current.UpdatePlayerRank();

			// ForMulti asks for a single tank; every other type asks for teamMax tanks.
			int tanksNum =
				(condition.AssignType == AutoDeckCondition.AssignLogicType.ForMulti) ?
				AutoDeckCondition.ASSIGN_TANK_NUM_FOR_MULTI :
				PlayerStatus.current.teamMax;

			List<Tank> assignedTanks = AssignTanks(
				PlayerStatus.current.tankList,
				tanksNum,
				condition);

			// 戦車座標総数を計算
			int capacity = 0;
			for (int i = 0; i < assignedTanks.Count; i++)
			{
				// The tank list can contain null entries, and these add no seats.
				if (assignedTanks[i] == null)
					continue;

				capacity += assignedTanks[i].seat;
			}

			List<Card> assignedCards = AssignCards(
				PlayerStatus.current.cardList.FindAll(c => !c.isClover),
				capacity,
				condition);

			AssignToDeck(ref deck, assignedTanks, assignedCards, condition.AssignType);
		}

		/// <summary>
		/// 戦車の割り振り
		/// </summary>
		private static List<Tank> AssignTanks(
			List<Tank> tanks,
			int teamMax,
			AutoDeckCondition condition)
		{
			// Returns an empty list for no tanks; SetTanks then leaves every team empty.
			if (tanks.IsNullOrEmpty<Tank>())
				return new List<Tank>();


			List<TankParameter> parameters = new List<TankParameter>();
			for (int i = 0; i < tanks.Count; i++)
			{
				parameters.Add(new TankParameter(tanks[i]));
			}

			var assignResult = AssignByCondition<TankParameter>(parameters, teamMax, condition);

			return assignResult.Select(assign => assign == null ? null : assign.Data).ToList();
		}

		/// <summary>
		/// カードの割り振り
		/// </summary>
		private static List<Card> AssignCards(
			List<Card> cards,
			int tankCapacityNum,
			AutoDeckCondition condition)
		{
			if (cards.IsNullOrEmpty<Card>())
				return new List<Card>();


			List<CardParameter> parameters = new List<CardParameter>();
			for (int i = 0; i < cards.Count; i++)
			{
				parameters.Add(new CardParameter(cards[i]));
			}

			var assignResult = AssignByCondition<CardParameter>(parameters, tankCapacityNum, condition);
			return assignResult.Select(assign => assign == null ? null : assign.Data).ToList();
		}


		private static T[] AssignByCondition<T>(List<T> datas, int max, AutoDeckCondition condition)
			where T : ISelectableAutoDeck
		{
			// Matching items are taken out of datas, so the later fill draws only from
			// non-matching ones.
			List<T>	assignTanks = BasicExtentions.PickOutAll<T>(ref datas,
				t => t.IsMatchAttribute(condition.Attribute)
			);

			assignTanks.Sort((a, b) =>
				CompareByParameter(condition.Parameter, a, b)
			);

			int assignedNum = assignTanks.Count;
			if (assignedNum < max)
			{
				datas.Sort((a, b) =>
					CompareByParameter(condition.Parameter, a, b)
				);

				// Example: with max 5 and 3 matches, the 2 best remaining items are added; with 7
				// matches, the list is cut to the best 5 below.
				for (int i = assignedNum; i < max; i++)
				{
					assignTanks.Add(
						BasicExtentions.PickOutSingle<T>(ref datas, 0)
					);
				}
			}
			else if (assignedNum > max)
			{
				assignTanks.RemoveRange(max, assignedNum - max);
			}

			return assignTanks.ToArray();
		}

		private static int CompareByParameter(AutoDeckCondition.PreferredParameter param, ISelectableAutoDeck a, ISelectableAutoDeck b)
		{
			switch (param)
			{
				case AutoDeckCondition.PreferredParameter.TotalPower:
					// Subtracting a from b sorts in descending order: a = 100 and b = 150 give 50,
					// so b comes first.
					return b.TotalPower - a.TotalPower;

				case AutoDeckCondition.PreferredParameter.Attack:
					return b.Attack - a.Attack;

				case AutoDeckCondition.PreferredParameter.Defense:
					return b.Defense - a.Defense;

				default:
					return 0;
			}
		}


		/// <summary>
		/// 割り振り情報からデッキ情報を作る
		/// </summary>
		private static void AssignToDeck(ref Deck deck, List<Tank> tanks, List<Card> cards, AutoDeckCondition.AssignLogicType type)
		{
			SetTanks(ref deck, tanks);

			switch (type)
			{
				case AutoDeckCondition.AssignLogicType.Evenly:
					SetCardsEvenly(cards, deck.team);
					break;

				case AutoDeckCondition.AssignLogicType.ForMulti:
					SetCardsForMulti(cards, deck.team);
					break;
			}
		}

		private static void SetTanks(ref Deck deck, List<Tank> tanks)
		{
			// Always walks five teams; ElementAtOrDefault leaves a team's tank null when the list
			// is shorter.
			for(int i = 0; i < 5; ++i)
			{
				Team team = deck.team[i];

				team.tank = tanks.ElementAtOrDefault(i);
			}
		}

		private static void SetCardsEvenly(List<Card> cards, Team[] teams)
		{
			int cardId = 0;
			// Fills seat 0 of every team before seat 1, so leaders are filled first. Example:
			// tanks with 3 and 2 seats and 4 cards give team 0 cards 0 and 2, team 1 cards 1 and
			// 3, and leave team 0's third seat null.
			for (int seat = 0; seat < 6; ++seat)
			{
				for (int teamIndex = 0; teamIndex < teams.Length; ++teamIndex)
				{
					Team team = teams[teamIndex];
					if (team.tank == null || seat >= team.tank.seat)
					{
						team.card[seat] = null;
						continue;
					}

					team.card[seat] = cards.ElementAtOrDefault(cardId++);
					// 隊長座標でカードが無いチームは空にする
					if (0 == seat && team.Leader == null)
					{
						// A team with no leader after seat 0 loses its tank, and the tank check
						// above then clears its later seats.
						team.tank = null;
					}

				}
			}

		}

		private static void SetCardsForMulti(List<Card> cards, Team[] teams)
		{
			Team team = teams[0];
			int single = team.tank.seat;

			for (int seat = 0; seat < 6; ++seat)
			{
				// Team 0 takes the first cards in list order, one per seat of its tank.
				team.card[seat] = (seat < single) ? cards[seat] : null;
			}
			// Removes exactly the cards given to team 0, so the rest start at index 0. With the
			// single tank ForMulti requests, the later teams have no tank, so the Evenly pass sets
			// all their seats to null.
			cards.RemoveRange(0, single);

			// Evenlyに渡す場合は土台になるチームは外す
			SetCardsEvenly(cards, teams.Skip(1).ToArray());
		}
	}
}
