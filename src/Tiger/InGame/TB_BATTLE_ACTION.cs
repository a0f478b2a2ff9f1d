namespace commonDefine
{
	// Battle action def uids the battle refers to by name.
	public enum TB_BATTLE_ACTION : uint
	{
		ACTION_REVIVE = 317,
	}
}
