/*
 * Reads the action and target definition IDs from the effect entry at index in the
 * BattleActionParam row for actionUid.
 */
using DBaccessor;


namespace Tiger.InGame
{
public class SubBattleCommandRecordDataGetter : BattleCommandRecordDataGetterBase
{
	public SubBattleCommandRecordDataGetter()
	{
	}



	public override void Initialize(uint actionUid, int index)
	{
		var dbValue = DB.Instance.BattleActionParam;

		actionDefUid = dbValue.get_effects_action(actionUid, index);

		targetDefUid = dbValue.get_effects_to(actionUid, index);
	}
}

}
