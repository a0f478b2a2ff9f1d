/*
 * Holds an action definition ID and a target definition ID that subclasses fill in Initialize; the
 * getters return them unchanged.
 */
namespace Tiger.InGame
{
public abstract class BattleCommandRecordDataGetterBase
{
	protected uint actionDefUid;

	protected uint targetDefUid;




	protected BattleCommandRecordDataGetterBase()
	{
	}



	public uint GetTargetDef()
	{
		return targetDefUid;
	}



	public uint GetActionDef()
	{
		return actionDefUid;
	}



	public abstract void Initialize(uint actionUid, int index);
}

}
