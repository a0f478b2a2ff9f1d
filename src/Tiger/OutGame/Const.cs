namespace Tiger.OutGame
{
	/// <summary>
	/// Numbers fixed by the master data.
	/// </summary>
	public static class Const
	{
		// MISSIONINFO.tab_type (MissionTabControl: 1 daily, 2 weekly, 3 free, 4 event).
		public enum MissionRule
		{
			EVENT = 4,
		}
	}
}
