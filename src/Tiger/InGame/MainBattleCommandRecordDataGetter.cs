/*
 * Reads the action and target definition IDs from the main part of the BattleActionParam row for
 * actionUid; index is ignored.
 */
using DBaccessor;


namespace Tiger.InGame
{
public class MainBattleCommandRecordDataGetter : BattleCommandRecordDataGetterBase
{
	public MainBattleCommandRecordDataGetter()
	{
	}



	public override void Initialize(uint actionUid, int index)
	{
		var dbValue = DB.Instance.BattleActionParam;

		actionDefUid = dbValue.get_main_action(actionUid);

		targetDefUid = dbValue.get_main_to(actionUid);
	}
}

}
