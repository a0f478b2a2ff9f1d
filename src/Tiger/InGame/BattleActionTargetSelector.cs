/*
 * Resolves which actors an action affects, appending them to a caller's list. The target
 * definition's source rule first lists candidates. A selector for living or dead members then
 * narrows the list, followed by the filter selectors named in the same definition row, applied in
 * row order. Both public AddTo overloads pack their inputs into a SelectDesc and funnel into the
 * private AddTo. The filter list is one shared instance, rebuilt on every call.
 */
using System.Collections.Generic;
using Tiger.InGame.ActorSelect;
using DBaccessor;
using brivovio;


namespace Tiger.InGame
{

/// <summary>
/// 選択対象を構築⇒設定するクラス
/// </summary>
public class BattleActionTargetSelector
{
	/// <summary>
	/// Commands with this action definition pick their targets from dead members.
	/// </summary>
	private const uint BreakRecoverActionDefUid = 317;

	/// <summary>
	/// Library selector IDs for narrowing to living members and to dead members.
	/// </summary>
	private const uint ActiveMembersSelectUid = 102;

	private const uint DeadMemberSelectUid = 103;


	private SelectorLibrary _library;


	private TargetSelectBuilder _builder;


	/// <summary>
	/// Reused list of filter selectors, cleared and refilled by BuildFilter for each target
	/// definition.
	/// </summary>
	private List<ISelectableActor> _filters;




	public BattleActionTargetSelector(BattleManager manager)
	{
		_library = new SelectorLibrary(manager.Info.Team);

		_builder = new TargetSelectBuilder(_library);

		_filters = new List<ISelectableActor>();
	}




	/// <summary>
	/// A null command adds nothing to dstTo.
	/// </summary>
	public void AddTo(BattleCommand command, uint targetDefUid, List<Actor> dstTo)
	{
		if (command == null)
		{
			return;
		}

		SelectDesc desc;
		desc.from = command.RootAction.From;
		desc.isSelectFromDead = (BreakRecoverActionDefUid == command.ActionDefUid);
		desc.targetDefUid = targetDefUid;
		desc.optionalHitTargets = command.RootAction.HitTargets;

		AddTo(desc, dstTo);
	}



	/// <summary>
	/// No hit targets are supplied, so source rule 6 adds nothing through this overload.
	/// </summary>
	public void AddTo(Actor from, uint targetDefUid, bool isSelectFromDead, List<Actor> dstTo)
	{
		SelectDesc desc;
		desc.from = from;
		desc.isSelectFromDead = isSelectFromDead;
		desc.targetDefUid = targetDefUid;
		desc.optionalHitTargets = null;

		AddTo(desc, dstTo);
	}




	/// <summary>
	/// dstTo is not cleared, so candidates are appended and every selector then works on the whole
	/// list.
	/// </summary>
	private void AddTo(SelectDesc desc, List<Actor> dstTo)
	{
		var targetDefUid = desc.targetDefUid;

		ListUp(dstTo, DB.Instance.BattleTargetDef.get_source(targetDefUid), desc);

		//選択候補があるなら
		if (0 < dstTo.Count)
		{
			//誰を選択するか、選択方法と相手の状態を受け取り、実際に対象を確定。

			//選んだキャラは生きているかどうか
			uint selectUID = (!desc.isSelectFromDead) ? ActiveMembersSelectUid : DeadMemberSelectUid;
			var selector = _library.Find(selectUID);
			// If the liveness selector is missing, that step is skipped and the filters still run.
			if (selector != null) selector.Select(dstTo);

			//フィルタを設定
			if (0 < dstTo.Count)
			{
				BuildFilter(targetDefUid);

				for (var i = 0; i < _filters.Count; ++i)
				{
					// Each filter works on the list the previous one left, so their order matters.
					_filters[i].Select(dstTo);
				}
			}
		}
	}



	/// <summary>
	/// Maps a source rule ID to candidates; unknown IDs leave the list unchanged.
	/// </summary>
	private void ListUp(List<Actor> dstList, uint targetRuleUid, SelectDesc desc)
	{
		switch (targetRuleUid)
		{
			case 1: //自分自身
				dstList.Add(desc.from);
				break;
			case 2: //攻撃対象（※すでに対象が死んでいた時）。誰に向けた攻撃かわかるスキルのみ対象。
			{
				// Rule 2 looks up the actor's current attack target by team and index; a null
				// result adds nothing.
				var value = BattleManager.Instance.Info.Team.GetMember(desc.from.AttackTarget.teamId, (uint)desc.from.AttackTarget.teamIndex);
				if (value != null)
					dstList.Add(value);
				break;
			}
			case 3://味方だけ
				SelectAll(desc.from.JoinTeam.teamId, dstList, true);
				break;
			case 4: //敵のみ
				SelectAll(desc.from.JoinTeam.teamId.GetRivalID(), dstList, true);
				break;
			case 5: //全員
				// Rule 5 adds the rival team first, then the actor's own team, which fixes the
				// candidate order.
				SelectAll(desc.from.JoinTeam.teamId.GetRivalID(), dstList, true);
				SelectAll(desc.from.JoinTeam.teamId, dstList, true);
				break;
			case 6: //命中目標のリスト
				if (desc.optionalHitTargets != null)
				{
					var targets = desc.optionalHitTargets;

					for (var i = 0; i < targets.Count; ++i)
					{
						// Duplicates are possible if two hit units point at the same actor.
						dstList.Add(targets[i].To);
					}
				}

				break;
			default:
				break;
		}
	}



	private void BuildFilter(uint targetDefUid)
	{
		_filters.Clear();

		var filterDef = DB.Instance.BattleTargetDef[targetDefUid];

		ISelectableActor selector = null;

		for (int i = 0; i < filterDef.filters.Length; ++i)
		{
			//フィルタに空が見つかったら中断
			if (filterDef.filters[i] == 100) break;

			// Filter IDs not found in the library are skipped.
			selector = _library.Find(filterDef.filters[i]);

			//配列に入れる。
			if (selector != null)
			{
				_filters.Add(selector);
			}
		}
	}



	/// <summary>
	/// Adds every member returned for the team and returns how many were added; liveness narrowing
	/// happens later in AddTo.
	/// </summary>
	private uint SelectAll(TeamID id, List<Actor> dstSelectList, bool selectFromDead)
	{
		uint count = 0;

		var members = BattleManager.Instance.Info.Team.GetMembers(id);

		for (int i = 0; i < members.Length; ++i)
		{
			dstSelectList.Add(members[i]);

			++count;
		}

		return count;
	}




	private struct SelectDesc
	{
		public Actor from;

		public bool isSelectFromDead;

		public uint targetDefUid;

		public List<BattleCommandUnit> optionalHitTargets;
	}
}

}
