namespace Tiger.InGame
{
	// TeamNum counts the names less one, so Nil stays last and alone.
	public enum TeamID
	{
		Own,
		Rival,
		Nil,
	}

	// Registration order of the battle states; Nil has no slot.
	public enum BattleStateID
	{
		Prepare,
		WaveBegin,
		WaveLoop,
		WaveEnd,
		RaidResult,
		WaveClear,
		Clear,
		Failure,
		Close,
		Nil,
	}

	// How long an object registered in BattleObjectList lives.
	public enum BattleObjectLife
	{
		WaveEnd,
		BattleEnd,
		All,
	}

	public enum BattleDirectionTyming
	{
		JustInTime,
		OnLastInActor,
		OnLastOfAll,
	}

	// Points of the battle flow counted by BattleProgressCount.
	public enum BattleProgress
	{
		BeforeMarchTanks,
		AfterWaveStart,
		AfterSortiePassive,
		BeforeTurnEnd,
		DefeatOwn,
		PreWaveEnd,
		BeforeWaveEnd,
		WaveEnd,
		PostWaveEnd,
		AfterClear,
	}

	public enum AdditionalActionGauge
	{
		Extra,
		ActiveSkill1,
		ActiveSkill2,
	}

	public enum BattlePosition
	{
		Forward,
		Back,
	}

	public enum BattleParameterTarget
	{
		HP,
		Attack,
		Defense,
		Reload,
		Critical,
		Block,
	}

	public enum SkillOrderProvideLevel
	{
		Banned,
		Default,
		Local,
	}

	public enum BotType
	{
		Auto,
		Npc,
		PvPNpc,
	}

	public enum TargetDecisionType
	{
		NPC,
		Player,
	}

	// Action categories of the plan table.
	public enum CategoryType : byte
	{
		EXTRA_ACTION = 1,
		ACTIVE_SKILL,
	}

	public enum AnimationType
	{
		Nil,
		Rotate,
		Effect,
	}

	public enum Split
	{
		Left,
		Right,
	}

	// Where crew sit in the hatch: a character by its battle body size, or a boco.
	public enum MountLocator
	{
		SS,
		S,
		M,
		L,
		BOCO,
	}
}

namespace Tiger.InGame.UI
{
	[System.Flags]
	public enum ButtonBlockTyming
	{
		None = 0,
		Disable = 1,
		OnOutOfWave = 1 << 1,
		OnHitStop = 1 << 2,
		HandlerOn = 1 << 3,
		background = 1 << 4,
	}

	public enum ReactionType
	{
		Nil,
		Default,
		Critical,
		Block,
		Avoid,
		Effective,
		NotEffective,
		Fail,
		EffectClear,
	}

	public enum DamageFontSize
	{
		Default,
		Middle,
		Large,
	}
}
