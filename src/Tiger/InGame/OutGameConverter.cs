using Tiger.OutGame;

namespace Tiger.InGame
{
	/// <summary>
	/// Turns out-game teams, one per team slot, into battle actors and their settings.
	/// </summary>
	public abstract class OutGameConverter : IOutGameDataConverter
	{
		protected Team[] teams;

		protected void Setup(Team[] teams)
		{
			this.teams = teams;
		}

		// Null for a slot past the teams or left empty.
		protected Team GetTeam(uint indexInTeam)
		{
			return (null == teams || indexInTeam >= teams.Length || null == teams[indexInTeam] || teams[indexInTeam].IsEmpty()) ? null : teams[indexInTeam];
		}

		public int GetMemberCount()
		{
			return null == teams ? 0 : teams.Length;
		}

		// Stand-in data for a battle started with no deck set up: a team for each of the scene's
		// dummy cards, led by the card and riding the tank of the same slot.
		public static Deck CreateDummyDeckData()
		{
			var deck = new Deck();
			uint[] cards = BattleManager.Instance.DummyCardUids;
			uint[] tanks = BattleManager.Instance.DummyTankUids;
			for (int i = 0; i < deck.team.Length && i < cards.Length; i++)
			{
				if (cards[i] == 0) continue;
				deck.team[i].card[0] = new Card(cards[i]);
				deck.team[i].tank = (i < tanks.Length && tanks[i] != 0) ? new Tank(tanks[i]) : null;
			}
			return deck;
		}

		public static Team CreateDummyFriendData()
		{
			return null;
		}

		public abstract IResourceSelector CreateResourceSelector();

		public abstract BattleUserSetting CreateUserSetting(uint indexInTeam, TeamID teamId);

		public abstract Actor ConvertToActor(uint indexInTeam, TeamID teamId, IBattleUserSetting userSetting);
	}
}
