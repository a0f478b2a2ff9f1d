/*
 * Gives names to the BattleTargetRule table's rule uids for battle code. Each member takes its
 * value from the matching DBaccessor constant, so a uid read from the table can be cast to this
 * enum and compared with a member directly. Several names differ from their constants: Live is
 * Alive, Dying is KnockOut, Infection is Penetrate, and each Most member maps to a Greatest
 * constant.
 */
namespace Tiger.InGame
{
	// Target rule uids of the BattleTargetRule table.
	public enum TargetRuleId : uint
	{
		Random = DBaccessor.BATTLETARGETRULE.ChooseOne,
		Live = DBaccessor.BATTLETARGETRULE.Alive,
		Dying = DBaccessor.BATTLETARGETRULE.KnockOut,
		Forward_Back = DBaccessor.BATTLETARGETRULE.Forward,
		Back_Forward = DBaccessor.BATTLETARGETRULE.Back,
		Infection = DBaccessor.BATTLETARGETRULE.Penetrate,
		HpLeast = DBaccessor.BATTLETARGETRULE.HpLeast,
		HpMost = DBaccessor.BATTLETARGETRULE.HpGreatest,
		RarityLeast = DBaccessor.BATTLETARGETRULE.RarityLeast,
		RarityMost = DBaccessor.BATTLETARGETRULE.RarityGreatest,
		MaxHpLeast = DBaccessor.BATTLETARGETRULE.MaxHpLeast,
		MaxHpMost = DBaccessor.BATTLETARGETRULE.MaxHpGreatest,
		AttackLeast = DBaccessor.BATTLETARGETRULE.AttackLeast,
		AttackMost = DBaccessor.BATTLETARGETRULE.AttackGreatest,
		DefenseLeast = DBaccessor.BATTLETARGETRULE.DefenseLeast,
		DefenseMost = DBaccessor.BATTLETARGETRULE.DefenseGreatest,
		ReloadTimeLeast = DBaccessor.BATTLETARGETRULE.ReloadLeast,
		ReloadTimeMost = DBaccessor.BATTLETARGETRULE.ReloadGreatest,
		Shuffle = DBaccessor.BATTLETARGETRULE.Shuffle,
		HpRateLeast = DBaccessor.BATTLETARGETRULE.HpRateLeast,
		HpRateMost = DBaccessor.BATTLETARGETRULE.HpRateGreatest,
	}
}
