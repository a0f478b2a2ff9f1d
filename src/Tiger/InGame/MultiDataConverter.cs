/*
 * Turns a lobby deck into battle data for a multiplayer match. The deck's teams go to the base
 * converter through Setup, and each slot index is later looked up with GetTeam to build either a
 * user setting or an Actor. A slot with no team yields null from both methods.
 */
using DBaccessor;
using Message;
using Tiger.Photon;
using UnityEngine;
using OutGame = Tiger.OutGame;

namespace Tiger.InGame
{
    public class MultiDataConverter : OutGameConverter
    {
        public MultiDataConverter(OutGame.Deck deck)
        {
            Setup(deck.team);
        }

        public override IResourceSelector CreateResourceSelector()
        {
            return new MultiLobbyResoruceSelector(teams);
        }

        public override BattleUserSetting CreateUserSetting(uint indexInTeam, TeamID teamId)
        {
            OutGame.Team team = GetTeam(indexInTeam);

            if (null == team)
            {
                return null;
            }

            bool isAuto = false;
            // Auto play always starts off, while the extra-skill flag comes from the lobby's
            // choice for this slot.
            bool enableExtraSkill = Tiger.Photon.LobbyData.Instance.GetCanUseExtraOnAuto((int)indexInTeam);	//初期値 : 特技使用状態

            // Only the slot equal to the lobby's MyDeckIndex is marked as the local player's
            // member.
            bool isLocalMember = (Tiger.Photon.LobbyData.Instance.MyDeckIndex == indexInTeam);

            BattleUserSetting setting = new BattleUserSetting(isLocalMember,isAuto, enableExtraSkill);

            return setting;
        }
        
        public override Actor ConvertToActor(uint indexInTeam, TeamID teamId, IBattleUserSetting userSetting)
        {
            OutGame.Team team = GetTeam(indexInTeam);

            if (null == team)
            {
                return null;
            }

            Actor actor = new Actor();

            IActorDataSource dataSource = new ActorOutGameDataSource(team);

            IActorBuiler builer = new UserActorBuilder(teamId, (int)indexInTeam, dataSource, userSetting);
            actor.Initialize(builer);

            return actor;
        }
    }
}
