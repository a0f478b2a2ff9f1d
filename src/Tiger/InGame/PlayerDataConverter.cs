/*
 * Turns the player's deck, plus an optional friend team, into battle actors. One
 * BattleUserSetting, built from BattleManager's auto flags, is shared by every member.
 */
namespace Tiger.InGame
{
	using Tiger.OutGame;
	
	
	
	
	public class PlayerDataConverter : OutGameConverter
	{
		
		protected BattleUserSetting playerSetting;
		
		/// <summary>
		/// With a friend, the teams are copied into an array one longer and the friend takes the
		/// last slot. For example, 5 deck teams become 6, with the friend at index 5.
		/// </summary>
		public PlayerDataConverter(Deck deck, Team optionalFriend)
		{
			Team[] list;
			if ((optionalFriend == null)) {
				list = deck.team;
			}
			else {
				list = new Team[(deck.team.Length + 1)];
				deck.team.CopyTo(list, 0);
				list[deck.team.Length] = optionalFriend;
			}
			this.Setup(list);
			// The auto flags are read once here, so later changes to BattleManager are not seen by
			// this setting.
			this.playerSetting = new BattleUserSetting(true, BattleManager.Instance.IsAuto, BattleManager.Instance.CanUseExtraOnAuto);
		}
		
		public override IResourceSelector CreateResourceSelector()
		{
			return new PlayerStatusResoruceSelector(teams);
		}
		
		public override BattleUserSetting CreateUserSetting(uint indexInTeam, TeamID teamId)
		{
			Team team = this.GetTeam(indexInTeam);
			if ((team == null)) {
				return null;
			}
			return this.playerSetting;
		}
		
		/// <summary>
		/// Empty slots return null; other slots are built through UserActorBuilder from that team's
		/// data.
		/// </summary>
		public override Actor ConvertToActor(uint indexInTeam, TeamID teamId, IBattleUserSetting userSetting)
		{
			Team team = this.GetTeam(indexInTeam);
			if ((team == null)) {
				return null;
			}
			Actor actor = new Actor();
			IActorDataSource dataSource = new ActorOutGameDataSource(team);
			IActorBuiler builder = new UserActorBuilder(teamId, (int)indexInTeam, dataSource, userSetting);
			actor.Initialize(builder);
			return actor;
		}
	}
}
