/*
 * Picks the main-row reader when index is negative and the effect-row reader otherwise, then
 * forwards Initialize and both getters to it; before any Initialize the getters return 0.
 */
using DBaccessor;


namespace Tiger.InGame
{
public class CommonBattleCommandRecordDataGetter
{
	private MainBattleCommandRecordDataGetter mainGetter = new MainBattleCommandRecordDataGetter();
	private SubBattleCommandRecordDataGetter subGetter = new SubBattleCommandRecordDataGetter();

	private BattleCommandRecordDataGetterBase currentGetter;




	public CommonBattleCommandRecordDataGetter()
	{
	}



	public void Initialize(uint actionUid, int index)
	{
		currentGetter = (0 > index) ? (BattleCommandRecordDataGetterBase)mainGetter : subGetter;

		currentGetter.Initialize(actionUid, index);
	}



	public uint GetTargetDef()
	{
        return (null != currentGetter) ? currentGetter.GetTargetDef() : 0;
	}



	public uint GetActionDef()
	{
        return (null != currentGetter) ? currentGetter.GetActionDef() : 0;
	}
}

}
