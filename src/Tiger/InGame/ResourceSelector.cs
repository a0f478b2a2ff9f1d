/*
 * Two ResourceSelector variants that decide which hair and body costume uids a crew slot uses. One
 * reads the leaders stored in LobbyData by slot index. The other derives the costumes from the
 * player's cards and characters in PlayerStatus.
 */
using Tiger.Photon;
using Tiger.OutGame;

namespace Tiger.InGame
{

    public class MultiLobbyResoruceSelector : ResourceSelector {

        public MultiLobbyResoruceSelector(Team[] teams) : base(teams) {
        }

        public override uint GetCrewCharacterHair(uint indexInTeam) {
            return LobbyData.Instance.GetLeaderHair((int)indexInTeam);
        }
        public override uint GetCrewCharacterBody(uint indexInTeam) {
            return LobbyData.Instance.GetLeaderBody((int)indexInTeam);
        }
    }

    public class PlayerStatusResoruceSelector : ResourceSelector {

        public PlayerStatusResoruceSelector(Team[] teams) : base(teams) {
        }

        public override uint GetCrewCharacterHair(uint indexInTeam) {
            // Reserve slots take the costume types from the leader card's info. Other slots use
            // the character that PlayerStatus links to that card, and a missing leader or
            // character yields 0.
            if( BattleDefinitions.IsReserveMember( indexInTeam)) {
                Card leader = GetLeader(indexInTeam);
                return (uint)(null == leader ? 0 : leader.info.CostumeHairType);
            }
            
            Character character = GetCharacter(indexInTeam);
            if (character == null)
            {
                return 0;
            }
            return character.hairCostume;
        }
        public override uint GetCrewCharacterBody(uint indexInTeam) {
            if( BattleDefinitions.IsReserveMember( indexInTeam)) {
                Card leader = GetLeader(indexInTeam);
                return (uint)(null == leader ? 0 : leader.info.CostumeBodyType);
            }
            
            Character character = GetCharacter(indexInTeam);
            if (character == null)
            {
                return 0;
            }
            return character.bodyCostume;
        }
        /// <summary>
        /// Returns null when the slot has no leader card, which both callers above turn into a
        /// costume uid of 0.
        /// </summary>
        Character GetCharacter(uint indexInTeam) {
            Card leader = GetLeader(indexInTeam);
            if (leader == null)
            {
                return null;
            }
            return PlayerStatus.current.GetCardCharacter(leader);
        }
    }
}
