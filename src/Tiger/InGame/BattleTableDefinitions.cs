using DBaccessor;

namespace Tiger.InGame
{
	// Codes of the master tables the battle switches on.
	public static class DBDefinitions
	{
		// BattleActionDef.processor
		public static class BattleProcessType
		{
			public const uint NOTHING = BATTLEACTIONDEFOPTION.Nil;
			public const uint DAMAGE = BATTLEACTIONDEFOPTION.Process_Damage;
			public const uint RECOVERY = BATTLEACTIONDEFOPTION.Process_Heal;
			public const uint ASSIST = BATTLEACTIONDEFOPTION.Process_Assist;
			public const uint POSITIVE_STATUS_EFFECT = BATTLEACTIONDEFOPTION.Process_Buff;
			public const uint DEBUFF_STATUS_EFFECT = BATTLEACTIONDEFOPTION.Process_Debuff;
			public const uint MEGBORI = BATTLEACTIONDEFOPTION.Process_Good_Status;
			public const uint BAD_STATUS_EFFECT = BATTLEACTIONDEFOPTION.Process_Bad_Status;
			public const uint BURN = BATTLEACTIONDEFOPTION.Process_Burn;
			public const uint PENETRATE_DAMAGE = BATTLEACTIONDEFOPTION.Process_Penetrate;
			public const uint REGENERATE = BATTLEACTIONDEFOPTION.Process_Regenerate;
			public const uint HATE_CONTROL = BATTLEACTIONDEFOPTION.Process_Hate;
			public const uint CLEAR_STATUS_EFFECT = BATTLEACTIONDEFOPTION.Process_Clear_Status_Effect;
			public const uint REVIVE = BATTLEACTIONDEFOPTION.Process_Revive;
			public const uint CHARGE = BATTLEACTIONDEFOPTION.Process_Charge;
		}
	}

	public static class BattleActionEffect
	{
		// BattleActionParam.category
		public enum Category : uint
		{
			DEFAULT = BATTLEACTIONCATEGORY.Nil,
			ACTIVE_EFFECT = BATTLEACTIONCATEGORY.Passive,
			ACTIVE = BATTLEACTIONCATEGORY.Active,
			ExtraAction = BATTLEACTIONCATEGORY.Extra,
		}

		// arg1 of a clear-status-effect action
		public enum StatusEffectRemoveType : uint
		{
			GROUP_IN_CATEGORY = BATTLEACTIONDEFOPTION.Clear_Effect_Select,
			RANDOM = BATTLEACTIONDEFOPTION.Clear_Effect_Random,
			CATEGORY = BATTLEACTIONDEFOPTION.Clear_Effect_All_In_Category,
		}
	}

	// Slots of the challenge log sent at the end, in challenge type order from 2001.
	public enum challenge_log_def
	{
		EXTRA_ATTACK,
		SKILL,
		SKILL_HEAL,
		SKILL_ATTACK,
		EXTRA_ATTACK_FINISH,
		CONTINUE_COUNT,
		BREAKDOWN,
		MAX_DAMAGE,
		TOTAL_DAMAGE_TAKEN,
		BATTLE_TIME,
		BAD_STATUS_TAKEN,
	}

	// BattleActionParam.battle_skill_def, BattleSkillDef uids
	public static class battle_skill_def
	{
		public const uint ENEMY_DAMAGE = BATTLESKILLDEF.Skill_Attack;
		public const uint SELF_HEAL = BATTLESKILLDEF.Skill_Heal;
	}

	// Talk categories (BattleCharTalkCategory uids) asked for by the directions.
	public static class CharaTalk
	{
		public enum Situation : uint
		{
			EnemyTankCrashedByOwn = BATTLECHARTALKCATEGORY.FirstCrash,
			HealedBySkillOrStatuseffect = BATTLECHARTALKCATEGORY.Reaction_Recovery,
			LessThanQuarterHPRemete = BATTLECHARTALKCATEGORY.LargeDamage,
			LessThanTenHPDamagedByEnemy = BATTLECHARTALKCATEGORY.DyingDamage,
		}
	}

	public static class BattleCharaTalkConstants
	{
		public enum TRIGGERTYPE
		{
			BATTLE_CHARA_TALK_14_アクティブ技発動時 = (int)BATTLECHARTALKCATEGORY.Action_SkillStart,
			BATTLE_CHARA_TALK_15_回復が始まったとき = (int)BATTLECHARTALKCATEGORY.Action_Recovery,
			BATTLE_CHARA_TALK_152_超攻撃演出開始 = (int)BATTLECHARTALKCATEGORY.ExtraAttack,
		}
	}

	// The greeting and interception talks these serve are requested nowhere here, so their
	// numbers match no category a battle requests.
	public static class BattleCharaTalkCategory
	{
		public enum TYPE : uint
		{
			SUPPORT_ACTION_RECOVERY = uint.MaxValue - 2,
			SUPPORT_REACTION_RECOVERY,
			SUPPORT_RESPONSE_RECOVERY,
		}
	}

	// BattleCharTalkCategory.resetType
	public enum CharaTalkResetType : uint
	{
		NONE = BATTLECHARTALKCATEGORYTYPE.ResetNone,
		WAVE = BATTLECHARTALKCATEGORYTYPE.ResetWave,
	}

	// Effect positions on the map: the last entries of the tank effect definitions.
	public static class Sphere
	{
		public enum Effect
		{
			MapForward = (int)TANKEFFECTDEF.Hit_Forward,
			MapBack = (int)TANKEFFECTDEF.Hit_Back,
			MapCenter = (int)TANKEFFECTDEF.Hit_All,
		}
	}
}
