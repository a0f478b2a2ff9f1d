/*
 * Creates one pooled unit per selected target and appends it to the command's list. It uses a
 * static scratch list that is cleared on each call. The first overload derives a cap from the
 * command before delegating.
 */
using System.Collections.Generic;
using brivovio;


namespace Tiger.InGame
{

public static class BattleCommandUnitGenerator
{
	private const uint PenetrationSubActionDefUid = 252;

	static List<Actor> temporaryTargetList = new List<Actor>(5);

	static CommonBattleCommandRecordDataGetter commandDataGetter = new CommonBattleCommandRecordDataGetter();





	/// <summary>
	/// Penetration sub-commands are capped by arg1 of their effect entry; every other command gets
	/// -1, which means no cap.
	/// </summary>
	public static bool Create(BattleActionPool unitPresenter, BattleCommand root, Actor from, uint actionDef, uint targetDef, List<BattleCommandUnit> dstList)
	{
		var count = GetLimitCount(root);

		return Create(unitPresenter, root, from, actionDef, targetDef, dstList, count);
	}



	public static bool Create(BattleActionPool unitPresenter, BattleCommand root, Actor from, uint actionDef, uint targetDef, List<BattleCommandUnit> dstList, int unitLimitCount = -1)
	{
		if (actionDef == 0)
		{
			return false;
		}

		temporaryTargetList.Clear();
		// Passing the root command makes the selector take dead-member selection and hit targets
		// from it, while targetDef comes from the parameter.
		BattleManager.Instance.TargetSelector.AddTo(root, targetDef, temporaryTargetList);

		if (0 >= temporaryTargetList.Count)
		{
			return false;
		}

		// Cap 2 with 5 candidates gives 2 units, and cap -1 gives 5. Cap 0 gives no units but
		// still returns true.
		unitLimitCount = (0 <= unitLimitCount) ? TBMath.Min(unitLimitCount, temporaryTargetList.Count) : temporaryTargetList.Count;

		for (int i = 0; i < unitLimitCount; ++i)
		{
			var appendUnit = unitPresenter.GetBlankUnit();
			appendUnit.Clear();
			// Units take the first candidates in the order the selector left them.
			appendUnit.To = temporaryTargetList[i];

			appendUnit.RootCommand = root;


			dstList.Add(appendUnit);
		}

		return true;
	}



	private static int GetLimitCount(BattleCommand root)
	{
		var action = root.ActionDefUid;

		if (action == PenetrationSubActionDefUid)
		{
			return (int)root.GetSubParam().arg1;
		}

		return -1;
	}
}

}
