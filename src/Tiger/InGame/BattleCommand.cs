/*
 * A pooled command that turns one BattleAction, either its main part or one effect entry, into
 * per-target units. Initialize resolves the action and target definitions: short actions get a
 * fixed definition, and other actions read them through the shared record getter. PreProcess then
 * does one of two things. For the penetration definition it queues extra commands and keeps no
 * units; otherwise BattleCommandUnitGenerator fills the units. PostProcess passes the queued
 * commands to RootAction.TryInsertCommands. Clear returns units and queued commands to the pool
 * and runs when the command is inactivated.
 */
using System;
using System.Collections.Generic;
using System.Text;

using DBaccessor;
using brivovio;
using Tiger;
using Tiger.InGame;
using Tiger.InGame.ActorSelect;


namespace Tiger.InGame
{


/// <summary>
/// バトルにおけるユニットの集合によるコマンド
/// （単体,全体等の一連の処理）
/// </summary>
public class BattleCommand : TBObjectPoolAdapter
{
	private const uint ShortActionDefUid = 254;
	private const uint PenetrationActionDefUid = 316;
	private const uint PenetrationSubActionDefUid = 252;
	private const uint ToFrontTargetDefUid = 16;

	public static int ActiveCount = 0;
	/// <summary>
	/// Shared by all commands; each Initialize overwrites its state, so results are read right
	/// after.
	/// </summary>
	private static CommonBattleCommandRecordDataGetter commandDataGetter = new CommonBattleCommandRecordDataGetter();

	protected List<BattleCommandUnit> units = new List<BattleCommandUnit>(5);

	protected List<BattleCommand> appendCommands = new List<BattleCommand>();

	/// <summary>
	/// -1 for the main part; otherwise the effect-entry index that GetSubParam reads.
	/// </summary>
	private int index = -1;




	public BattleCommand()
	{
	}



	public BattleAction RootAction
	{
		get;

		protected set;
	}



	/// <summary>
	/// Set only on commands queued by penetration, pointing at the hit unit that caused them.
	/// </summary>
	public BattleCommandUnit RelationUnit
	{
		get;

		protected set;
	}



	public uint ActionDefUid
	{
		get;

		protected set;
	}



	public uint TargetDefUid
	{
		get;

		protected set;
	}


	public bool IsMain
	{
		get;

		protected set;
	}


	public int UnitCount
	{
		get
		{
			return units.Count;
		}
	}




	protected override void OnActivated()
	{
	}



	protected override void OnInactivated()
	{
		Clear();
	}



	public void Clear()
	{
		RootAction = null;
		RelationUnit = null;

		ActionDefUid = 0;
		IsMain = false;

		index = -1;

		units.InactiveAndClear();
		appendCommands.InactiveAndClear();
	}



	/// <summary>
	/// Returns false when the resolved action definition is 0, for example when the row has none.
	/// </summary>
	public bool Initialize(BattleAction action, int index = -1)
	{
		Clear();

		RootAction = action;

		// Any negative index means main; index -5 is stored as -1, and index 2 is stored as 2 and
		// reads effects[2].
		IsMain = IsIndexOfMain(index);

		this.index = IsMain ? -1 : index;
		if (action.IsShort)
		{
			ActionDefUid = ShortActionDefUid;
			TargetDefUid = 0;
		}
		else
		{
			// The original index is passed, so a negative value makes the getter read the main
			// row.
			commandDataGetter.Initialize(action.ActionUid, index);
			ActionDefUid = commandDataGetter.GetActionDef();
			TargetDefUid = commandDataGetter.GetTargetDef();
		}

		return 0 != ActionDefUid;
	}



	public void PreProcess(BattleActionPool commandPresenter)
	{
		// Penetration commands never own units, so any existing units are returned to the pool.
		if (MightCreateAppendCommands(commandPresenter))
		{
			units.InactiveAndClear();
			return;
		}

		// Creation fails for definition 0 or when no target is found, which leaves the command
		// with no units.
		if (!BattleCommandUnitGenerator.Create(commandPresenter, this, RootAction.From, ActionDefUid, TargetDefUid, units))
		{
			units.InactiveAndClear();
			return;
		}
	}



	public void PostProcess()
	{
		MightInsertAppendCommands();
	}



	public BattleCommandUnit GetUnit(int unitIndex)
	{
		return units[unitIndex];
	}



	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();

		sb.AppendFormat("[Command]isMain:{0}, defUid:{1}, unitCount:{2}", IsMain, ActionDefUid, UnitCount);

		for (int unitIndex = 0; unitIndex < units.Count; ++unitIndex)
		{
			sb.Append("\n");
			sb.Append(units[unitIndex].ToString());
		}

		return sb.ToString();
	}



	private static bool IsIndexOfMain(int index)
	{
		return index <= -1;
	}


	public virtual BATTLEACTIONPARAM_MAIN GetMainParam()
	{
		return DB.Instance.BattleActionParam[RootAction.ActionUid].main;
	}

	public virtual BATTLEACTIONPARAM_EFFECTS GetSubParam()
	{
		// Reads the effect entry at the stored index, so it applies to non-main commands.
		return DB.Instance.BattleActionParam[RootAction.ActionUid].effects[index];
	}

	/// <summary>
	/// For each hit target: roll penetration with the effect's successRate; skip the target if the
	/// roll fails, if no one is alive on its team's back row, or if it avoided or lost the attack.
	/// A front-row target then gets a queued command with the sub-action and to-front target
	/// definitions. Returns true for the penetration definition even when nothing was queued.
	/// </summary>
	private bool MightCreateAppendCommands(BattleActionPool commandPresenter)
	{
		//完全貫通は特殊処理。
		if (ActionDefUid == PenetrationActionDefUid)
		{
			var successRate = (int)GetSubParam().successRate;

			BattleCommandUnit unitToBeSource = null;

			var hitTargets = RootAction.HitTargets;
			for (int i = 0; i < hitTargets.Count; i++)
			{
				if (!BattleCalculator.IsPenetratable(successRate))
				{
					continue;
				}

				unitToBeSource = hitTargets[i];

				//バック　にいない場合は演出なし
				if (!BattleManager.Instance.Info.Team.IsAliveSomeoneOnBack(unitToBeSource.To.JoinTeam.teamId))
				{
					continue;
				}

				//判定そのままだと影響を受けない相手だった場合の貫通演出を出さない様に
				var success = unitToBeSource.IsAvoid || unitToBeSource.IsLosing;

				//前衛のユニットに補充するので
				if (unitToBeSource.To.IsFront() && !success)
				{
					BattleCommand append = commandPresenter.GetBlankCommand();

					append.RootAction = RootAction;
					append.RelationUnit = hitTargets[i];

					append.ActionDefUid = PenetrationSubActionDefUid;
					append.TargetDefUid = ToFrontTargetDefUid;
					append.IsMain = IsMain;
					// The queued command shares IsMain and index, so GetLimitCount later reads
					// arg1 from the same effect entry.
					append.index = index;

					appendCommands.Add(append);
				}
			}

			return true;
		}

		return false;
	}

	private bool MightInsertAppendCommands()
	{
		if (0 < appendCommands.Count)
		{
			RootAction.TryInsertCommands(this, appendCommands);
			// The list is cleared without InactiveAndClear, so the commands are not returned to
			// the pool here.
			appendCommands.Clear();

			return true;
		}

		return false;
	}
}

}
