/*
 * Gives each element type a concrete, serializable sort rule that only forwards the sort name and
 * direction to SortRule. Each of these types has only the two-argument constructor.
 * PvPRivalSortRule also defines a sort-name constant.
 */
namespace Tiger.OutGame
{
    using System;

	[Serializable]
	public class CardSortRule : SortRule<Card> {
		public CardSortRule(string sortName, bool isDescending) : base(sortName, isDescending) {
		}
	}

	[Serializable]
	public class TankSortRule : SortRule<Tank> {
		public TankSortRule(string sortName, bool isDescending) : base(sortName, isDescending) {
		}
	}

	[Serializable]
	public class ItemSortRule : SortRule<Item> {
		public ItemSortRule(string sortName, bool isDescending) : base (sortName, isDescending) {
		}
	}

	[Serializable]
	public class PresentSortRule : SortRule<Present> {
		public PresentSortRule(string sortName, bool isDescending) : base (sortName, isDescending) {
		}
	}

	[Serializable]
	public class FriendSortRule : SortRule<Friend> {
		public FriendSortRule(string sortName, bool isDescending) : base (sortName, isDescending) {
		}
	}

	[Serializable]
	public class FriendTeamSortRule : SortRule<FriendTeam> {
		public FriendTeamSortRule(string sortName, bool isDescending) : base (sortName, isDescending) {
		}
	}

	[Serializable]
	public class PvPRivalSortRule : SortRule<PvPRivalData> {
		/// <summary>
		/// Sort name to pass to the constructor to sort rivals by total power.
		/// </summary>
		public const string SORT_NAME_TOTAL_POWER = "TotalPower";

		public PvPRivalSortRule(string sortName, bool isDescending) : base (sortName, isDescending) {
		}
	}
	
	[Serializable]
	public class DegreeSortRule : SortRule<Degree>
	{
		public DegreeSortRule(string sortName, bool isDescending) : base(sortName, isDescending) { }
	}
}
