/*
 * Builds one battle action from the pool: Initialize asks the BattleActionPool for blank commands
 * and binds each to this action, and the processor then runs every command and hands each finished
 * unit to CheckPostUnit. That method keeps main-command hits in HitTargets and adds up overflow
 * damage. EvaluateOverKillLevel reads those hits once the action is done, and Clear, also run on
 * inactivation, returns commands and hit units through InactiveAndClear so the object can be
 * reused. The extension methods sort an action by its ActionType value.
 */
using System.Collections.Generic;
using System.Text;
using DBaccessor;
using brivovio;
using Tiger.InGame.Directions;
using Tiger.InGame.Directions.Effects;
using Tiger.InGame.UI;
using UnityEngine;

namespace Tiger.InGame
{
	/// <summary>
	/// \~japanese BattleCommandを始点とした行動情報を保持するクラス
	/// </summary>
	public class BattleAction : TBObjectPoolAdapter
	{	
		/// <summary>
		/// Shared by every instance; BattleActionPool.Dispose sets it back to 0.
		/// </summary>
		public static int ActiveCount = 0;

		public Actor From { get; protected set; }

		public uint ActionUid { get; protected set; }

		/// <summary>
		/// DBの属性種別：通常、パッシブスキル,アクティブスキル,追加攻撃
		/// </summary>
		public uint ActionType { get; protected set; }

		/// <summary>
		/// コマンド配列数
		/// </summary>
		public int CommandCount
		{
			get
			{
				return (this.commands.Count);
			}
		}

		/// <summary>
		/// 攻撃対象配列
		/// </summary>
		protected List<Tiger.InGame.BattleCommandUnit> hitTargets = new List<Tiger.InGame.BattleCommandUnit>(5);

		/// <summary>
		/// BattleCommandUnitの配列
		/// </summary>
		public List<Tiger.InGame.BattleCommandUnit> HitTargets
		{
			get { return hitTargets; }
		}

		/// <summary>
		/// ガードブレイク・スタン攻撃などの途中で切れた行動の場合はtrue
		/// </summary>
		public bool IsShort { get; protected set; }

		public int TotalOverDamage { get; set; }

		protected List<Tiger.InGame.BattleCommand> commands = new List<Tiger.InGame.BattleCommand>(Tiger.InGame.BattleDefinitions.MaxCommandCountPerAction);

		/// <summary>
		/// Instances come from a TBObjectPool, so setup happens in Initialize rather than here.
		/// </summary>
		public BattleAction()
		{
		}

		/// <summary>
		/// 有効化された時
		/// </summary>
		protected override void OnActivated()
		{
		}

		/// <summary>
		/// 無効化された時
		/// </summary>
		protected override void OnInactivated()
		{
			// Going back to the pool drops every reference, so a reused action never carries old
			// commands or hits.
			this.Clear();
		}

		/// <summary>
		/// すべての保持情報をクリアし、デフォルト値の戻す
		/// </summary>
		public void Clear()
		{
			this.From = null;
			this.IsShort = false;
			this.ActionUid = 0;
			this.ActionType = 0;
			// The lists keep their capacity; only their entries are handed to InactiveAndClear and
			// removed.
			this.commands.InactiveAndClear<BattleCommand>();
			this.hitTargets.InactiveAndClear<BattleCommandUnit>();
			this.TotalOverDamage = 0;
		}

		/// <summary>
		/// まずは使うパラメータを登録、コマンド登録
		/// </summary>
		/// <param name="commandPresenter">BattleCommandの提供インスタンス</param>
		/// <param name="from">この行動を起こすアクター</param>
		/// <param name="actionUid">ActionParamUid</param>
		/// <param name="isStun">スタン攻撃など途中で中断した場合はtrue</param>
		public bool Initialize(Tiger.InGame.BattleActionPool commandPresenter, Actor from, uint actionUid,
			bool isStun = false)
		{
			// Clearing first makes Initialize safe on a recycled instance that still holds
			// commands.
			this.Clear();
			this.From = from;
			this.ActionUid = actionUid;
			this.ActionType = DB.Instance.BattleActionParam.get_category(ActionUid);
			this.IsShort = isStun;

			// スタンだった場合コマンドは1つだけ
			int cmdLeemNum = IsShort ? 0 : 3;
			// Command indexes start at -1. A normal action asks for four commands (-1, 0, 1, 2)
			// and a short one for just -1. The loop stops at the first command whose Initialize
			// fails, returns that command to the pool and keeps the ones before it.
			for (int i = -1; i < cmdLeemNum; i++)
			{
				var command = commandPresenter.GetBlankCommand();
				if (false == command.Initialize(this, i))
				{
					command.Inactive();
					break;
				}
				commands.Add(command);
			}
			// The action is usable only if at least the index -1 command initialized.
			return (0 < this.CommandCount);
		}

		/// <summary>
		/// Called once per processed unit. Only hit units of the main command are kept, but
		/// OverDamage is summed for every unit.
		/// </summary>
		public void CheckPostUnit(Tiger.InGame.BattleCommandUnit unit)
		{
			//メインコマンドで命中した対象を記録
			if( unit.RootCommand.IsMain && true == unit.IsHit )
			{
				HitTargets.Add(unit);
			}
			
			TotalOverDamage += unit.OverDamage;
		}

		/// <summary>
		/// \~japanese コマンド列を挿入
		/// </summary>
		public bool TryInsertCommands(BattleCommand insertFront, List<BattleCommand> insertCommands)
		{
			if (insertFront == null || insertCommands == null)
			{
				return false;
			}

			// The last match is used, so if insertFront appears twice the new commands go after
			// the later copy.
			int indexOfOrNegative = commands.FindLastIndex(instance => (instance == insertFront));
			if (0 > indexOfOrNegative)
			{
				return false;
			}

			// Inserting at index + 1 places the new commands right after insertFront and shifts
			// the rest back, which changes what GetCommand returns for later indexes.
			commands.InsertRange(indexOfOrNegative + 1, insertCommands);
			return true;
		}

		public Tiger.InGame.BattleCommand GetCommand(int commandIndex)
		{
			return commands[commandIndex];
		}

		/// <summary>
		/// Adds the MaxHP of each hit target that is no longer alive, skipping null targets. For
		/// example, two knocked-out targets with MaxHP 1200 and 800 give 2000 and the result is
		/// Small. If nothing was knocked out, the sum stays 0 and the result is None.
		/// </summary>
		public DamageScore.Level EvaluateOverKillLevel()
		{
			Actor target = null;
			long convertedMaxHP = 0;
			for (int i = 0; i < this.hitTargets.Count; i++)
			{
				target = this.hitTargets[i].To;
				if (null == target || target.IsAlive)
				{
					continue;
				}
				convertedMaxHP += target.CurrentSpec.Core.MaxHP;
			}

			if (convertedMaxHP <= 0L)
			{
				return DamageScore.Level.None;
			}

			return DamageScore.Level.Small;
		}

		public override string ToString()
		{
			var s = new StringBuilder();
			s.AppendFormat("[Action]from:{0}-{1} uid:{2}, type:{3}, cmdCount:{4}", From.JoinTeam.teamId, From.JoinTeam.teamIndex, ActionUid, ActionType, CommandCount);
			for (int i = 0; i < this.commands.Count; i++)
			{
				s.Append("\n");
				s.Append(this.commands[i]);
			}
			s.AppendFormat("\n[HitTargets]count:{0}", HitTargets.Count);
			for( int i = 0; i < hitTargets.Count; i++ )
			{
				s.Append( "\n" );
				s.AppendFormat("{0}-{1}", hitTargets[i].To.JoinTeam.teamId, hitTargets[i].To.JoinTeam.teamIndex );
			}
			return s.ToString();
		}
	}

	/// <summary>
	/// Reads ActionType as 0 default, 1 passive skill, 2 active skill and 3 extra attack.
	/// </summary>
	public static class BattleActionExtensions
	{
		public static bool IsDefault(this BattleAction myself)
		{
			return (0 == myself.ActionType);
		}

		public static bool IsActiveSkill(this BattleAction myself)
		{
			return (2 == myself.ActionType);
		}

		public static bool IsExtra(this BattleAction myself)
		{
			return (3 == myself.ActionType);
		}

		public static bool IsPassiveSkill(this BattleAction myself)
		{
			return (1 == myself.ActionType);
		}
	}
}
