/*
 * Picks the resources of each team slot from the out-game teams, indexed by the slot. GetTeam and
 * GetLeader return null for a missing array, an index past the end or a missing team or leader.
 * Each Try method fills the given loader or UI settings from the slot's tank or leader card. When
 * that tank or card is missing, the method returns false and changes nothing. Subclasses choose
 * the crew's hair and body; RivalUserResoruceSelector takes them from the leader card.
 */
using Tiger.OutGame;

namespace Tiger.InGame
{
	/// <summary>
	/// Picks the models and pictures of each team slot from its out-game team: the tank's body,
	/// the leader's face, cut-in and attribute, and the crew character.
	/// </summary>
	public abstract class ResourceSelector : IResourceSelector
	{
		protected Team[] teams;

		protected ResourceSelector(Team[] teams)
		{
			this.teams = teams;
		}

		protected Team GetTeam(uint indexInTeam)
		{
			// Empty teams are returned as they are; only a null array, an index past the end or a
			// null entry gives null.
			return (null == teams || indexInTeam >= teams.Length) ? null : teams[indexInTeam];
		}

		protected Card GetLeader(uint indexInTeam)
		{
			Team team = GetTeam(indexInTeam);
			return null == team ? null : team.Leader;
		}

		public abstract uint GetCrewCharacterHair(uint indexInTeam);

		public abstract uint GetCrewCharacterBody(uint indexInTeam);

		public uint GetCrewCharacterInfoUid(uint indexInTeam)
		{
			Card leader = GetLeader(indexInTeam);
			// 0 stands for no character when the slot has no leader.
			return null == leader ? 0 : leader.CharacterType;
		}

		public bool TrySetTargetTankResource(uint indexInTeam, TankResourceLoader loader)
		{
			Team team = GetTeam(indexInTeam);
			if (null == team || null == team.tank)
			{
				return false;
			}
			// The tank body is chosen by the tank's info uid.
			loader.SetLoadTargetsFromTankInfo(team.tank.info.uid);
			return true;
		}

		public bool TrySetTargetUIResource(uint indexInTeam, UIResourceLoader loader)
		{
			Card leader = GetLeader(indexInTeam);
			if (null == leader)
			{
				return false;
			}
			loader.SetLoadTargets(leader.info.CardIconId, leader.info.SkillCutInGraphicId, leader.AttributeTypeId);
			return true;
		}

		public bool TrySetLoadTargetAnimatorResource(uint indexInTeam, CharacterCrewResourceLoader loader)
		{
			Team team = GetTeam(indexInTeam);
			if (null == team || null == team.tank)
			{
				return false;
			}
			// The crew's animator resource is chosen by the tank's info uid, as with the tank body
			// above.
			loader.SetTankInfoUid(team.tank.info.uid);
			return true;
		}

		public bool TrySetUIData(uint indexInTeam, ref UI.BattleFixUI.PlayerUISettings settings)
		{
			Card leader = GetLeader(indexInTeam);
			if (null == leader)
			{
				return false;
			}
			settings.faceIconUid = leader.info.CardIconId;
			// Level and rarity values are cast to uint for the UI settings.
			settings.level = (uint)leader.level;
			settings.rarity = (uint)leader.Rarity;
			settings.rarityPlus = (uint)leader.RarityPlus;
			return true;
		}
	}

	// A rival player's crew wear their leader card's own costumes.
	public class RivalUserResoruceSelector : ResourceSelector
	{
		public RivalUserResoruceSelector(Team[] teams) : base(teams)
		{
		}

		public override uint GetCrewCharacterHair(uint indexInTeam)
		{
			Card leader = GetLeader(indexInTeam);
			// 0 stands for no costume when the slot has no leader.
			return null == leader ? 0 : leader.CostumeHairType;
		}

		public override uint GetCrewCharacterBody(uint indexInTeam)
		{
			Card leader = GetLeader(indexInTeam);
			return null == leader ? 0 : leader.CostumeBodyType;
		}
	}
}
