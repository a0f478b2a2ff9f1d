/*
 * Converts a rival user's network deck into battle actors built with NpcUserActorBuilder. One
 * setting with all three flags true is shared by every member.
 */
using Tiger.OutGame;

namespace Tiger.InGame
{
	public class PvPRivalDataConverter : OutGameConverter
	{
		// プレイヤー設定
		protected BattleUserSetting playerSetting;

		public PvPRivalDataConverter(Caltenex.WebNetwork.NwoFriendDeck rivalUserDeck)
		{
			this.playerSetting = new BattleUserSetting(true, true, true);
			var OutGamePvPRivalData = new PvPRivalData(rivalUserDeck);
			var deck = OutGamePvPRivalData.Deck;
			// There are always five slots, so deck.team needs at least five entries. A slot with
			// no team, no tank or an empty card list becomes null. CreateUserSetting and
			// ConvertToActor then return null for that slot.
			var team = new Team[5];
			for (int i = 0; i < team.Length; i++)
			{
				var deckTeam = deck.team[i];
				if((deckTeam == null) ||
				   (deckTeam.tank == null) ||
				   deckTeam.card.IsNullOrEmpty()){
					team[i] = null;
				} else {
					team[i] = deck.team[i];
				}
			}
			Setup(team);
		}

		public override BattleUserSetting CreateUserSetting(uint indexInTeam, TeamID teamId)
		{
			var team = GetTeam(indexInTeam);
			if(team == null){
				return null;
			}
			return playerSetting;
		}

		public override Actor ConvertToActor(uint indexInTeam, TeamID teamId, IBattleUserSetting userSetting)
		{
			var team = GetTeam(indexInTeam);
			if(team == null){
				return null;
			}
			Actor actor = new Actor();
			IActorDataSource dataSource = new ActorOutGameDataSource(team);
			IActorBuiler builder = new NpcUserActorBuilder(teamId, (int)indexInTeam, dataSource, userSetting);
			actor.Initialize(builder);
			return actor;
		}

		public override IResourceSelector CreateResourceSelector()
		{
			return new RivalUserResoruceSelector(teams);
		}
	}
}
