namespace Tiger.InGame
{
	// A status effect laid on an actor, kept by value in BattleParameterEffectList.
	public struct BattleParameterEffect
	{
		public uint actionDefUid;
		public int amount;
		public int leftTurnCount;   // below 0: never wears off
		public int priority;
		public bool skipIterateTurn;
	}

	// What happened to a status effect, queued in StatusEffectHistory for the directions.
	public struct StatusEffectResult
	{
		public enum Condition
		{
			Success,
			Miss,
			Add,
			Remove,
			Clear,
			ClearEffect,
			WearOff,
		}

		public uint actionDefUid;
		public Condition condition;
	}

	// How many status-effect results one command left to show.
	public struct CommandMark
	{
		public uint actionDefUid;
		public int visualizeCount;
	}
}

namespace Tiger.InGame
{
	// A passive skill slot: the action it fires and the trigger row that fires it.
	public struct PassiveSettings
	{
		public uint actionParamUid;
		public uint passiveParamUid;
	}
}
