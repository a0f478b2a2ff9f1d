/*
 * Read-only fixed battle data: the stage's uids, and a raid's boss, its health and the round
 * limit.
 */
namespace Tiger.InGame.DataAccessor
{
	public interface IFixedDataBase
	{
		IStageData Stage { get; }
		IRaidProperty Raid { get; }
	}

	public interface IStageData
	{
		uint GetStageInfoUid();
		uint GetBattleStageParamUid();
	}

	public interface IRaidProperty
	{
		long RaidUid { get; }
		uint BossRivalUid { get; }
		uint BossBaseUid { get; }
		uint BossLevel { get; }
		string BossName { get; }
		int BossMaxHp { get; }
		int BossLeftHp { get; }
		uint LimitRound { get; }
	}
}
