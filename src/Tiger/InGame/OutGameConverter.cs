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
			return (null == teams || indexInTeam >= teams.Length) ? null : teams[indexInTeam];
		}

		public int GetMemberCount()
		{
			return null == teams ? 0 : teams.Length;
		}

		// Stand-in data for a battle started with no deck set up.
		public static Deck CreateDummyDeckData()
		{
			return new Deck();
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
