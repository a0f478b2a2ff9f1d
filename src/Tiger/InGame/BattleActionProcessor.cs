/*
 * Runs the action logic of a battle turn. ProcessAction asks the TurnEscalation for the next actor
 * and phase, builds a pooled BattleAction, and ExecuteActions pushes each command's units through
 * the command processor factory and moves finished actions into logs. OverallHalfwayPushPolicy
 * then turns the logs into BattleDirector directions and returns the actions to the pool.
 * Additional actions (combo skills, extra attacks) arrive through ReadyAction, pass the
 * ReceivedActionFilter, wait in AdditionalActionOrder, and are passed to the escalator one at a
 * time by TryInterruptAdditionalAction. Turn-end messages and skill ordering go through Photon
 * RPCs and the SkillOrderService.
 */
using System;
using System.Collections.Generic;
using DBaccessor;
using Sound;
using Tiger.InGame.Directions;
using Tiger.InGame.Directions.Effects;
using Tiger.InGame.Net;
using Tiger.InGame.UI;
using Tiger.Photon;

namespace Tiger.InGame
{
	/// <summary>
	/// \~japanese アクションのロジックを処理する
	/// </summary>
	public class BattleActionProcessor : IActionInterrupt, IDisposable
	{
		private BattleActionPool actionPool;
		/// <summary>
		/// Actions waiting to run. ExecuteActions runs every one of them and then empties the list.
		/// </summary>
		private List<BattleAction> standbyActions = new List<BattleAction>(1);

		private BattleCommandProcessorFactory factory;
		/// <summary>
		/// Actions already executed whose directions have not been pushed yet. ClearLogs
		/// inactivates them back into the pool.
		/// </summary>
		private List<BattleAction> logs = new List<BattleAction>();

		private TurnEscalation escalator = new TurnEscalation();

		private ReceivedActionFilter actionFilter = new ReceivedActionFilter();
		private AdditionalActionOrder additionalOrderData = new AdditionalActionOrder();
		private Actor onTurnActor;
		private SkillOrderService skillOrderService;
		/// <summary>
		/// Filled by BattleDirectionFactory.CreateReactions and emptied after each logged action's
		/// crash reactions are built.
		/// </summary>
		private List<Actor> deathList = new List<Actor>();

		/// <summary>
		/// 自チームの行動数：一定数を超えるとセリフ発生
		/// </summary>
		private uint turnCount = 0;

		private StatusEffectHistory effectHistory;

		private PassiveProvider passive = new PassiveProvider();

		public PassiveProvider Passive { get { return this.passive; } }

		//============ 行動の優先順管理 ============//

		/// <summary>
		/// リストの取得
		/// </summary>
		public List<AdditionalActionOrder.OrderData> AdditionalOrderList
		{
			get { return this.additionalOrderData.Orders; }
		}

		/// <summary>
		/// Set only when TryInterruptAdditionalAction hands an order to the escalator. Until then
		/// it is a default struct whose actor is null.
		/// </summary>
		public AdditionalActionOrder.OrderData LastAdditionalOrder { get; private set; }

		//=========================================//

		public BattleActionProcessor(uint[] battleActionDefUids, SkillOrderService skillOrderService)
		{
			this.skillOrderService = skillOrderService;

			this.factory = new BattleCommandProcessorFactory(battleActionDefUids);
			this.actionPool = new BattleActionPool();

			this.passive.Initialize();
		}

		/// <summary>
		/// 条件：UnityEngine.Objectを継承したクラスはdestroy関数を使った破棄のみ有効
		/// </summary>
		public void Dispose()
		{
			// Logs are cleared before actionPool is disposed at the end, so the logged actions are
			// inactivated while their pool still exists.
			this.ClearLogs();

			if (null != this.skillOrderService)
			{
				this.skillOrderService.Dispose();
				this.skillOrderService = null;
			}
			if (null != this.standbyActions)
			{
				this.standbyActions.Clear();
				this.standbyActions = null;
			}
			if (null != this.escalator)
			{
				this.escalator.Dispose();
				this.escalator = null;
			}
			if (null != this.actionFilter)
			{
				this.actionFilter.Clear();
				this.actionFilter = null;
			}
			this.onTurnActor = null;
			if (null != this.additionalOrderData)
			{
				this.additionalOrderData.Clear();
				this.additionalOrderData = null;
			}
			if (null != this.deathList)
			{
				this.deathList.Clear();
				this.deathList = null;
			}
			if (null != this.passive)
			{
				this.passive.Clear();
				this.passive = null;
			}
			if (null != this.effectHistory)
			{
				this.effectHistory.Clear();
				this.effectHistory = null;
			}
			if (null != this.factory)
			{
				this.factory = null;
			}
			if (null != this.actionPool)
			{
				this.actionPool.Dispose();
				this.actionPool = null;
			}

			GC.SuppressFinalize(this);
		}


		/// <summary>
		/// Must run before each battle. It resets every queue, filter and counter, and takes the
		/// StatusEffectHistory from BattleManager's ToolBox.
		/// </summary>
		public void Initialize(RoundCounter roundCounter, RoundLimitation optionalRoundLimitter = null)
		{
			this.escalator.Initialize(roundCounter, optionalRoundLimitter);

			this.ClearLogs();
			this.ClearAction();
			this.Clear();
			this.additionalOrderData.Clear();
			this.actionFilter.Clear();
			this.deathList.Clear();
			this.passive.Clear();

			this.effectHistory = BattleManager.Instance.ToolBox.StatusEffectHistory;
			this.effectHistory.Clear();

			this.turnCount = 0;
			this.onTurnActor = null;
		}

		/// <summary>
		/// 追加行動チェック ----- 他の行動条件付き追加行動は行わせない
		/// </summary>
		/// <param name="actor">行動者</param>
		/// <param name="actionCategoryUid">アビリティカテゴリ</param>
		/// <param name="dstSlotIndex">行動のスロット番号を求める場合</param>
		public bool TryGetAdditionalActionSlotIndex(Actor actor, uint actionCategoryUid, out int dstSlotIndex)
		{
			dstSlotIndex = 0;

			if (null == actor)
			{
				return false;
			}

			// Any mismatch fails the check: a different actor, a different team or team position,
			// or a last order whose category is not 2. For example, if the last dequeued order was
			// category 2 from this actor in slot 1, it returns true with dstSlotIndex 1.
			bool pass = false;
			if (actor != this.LastAdditionalOrder.action.actor)			pass = true;
			if (actor.JoinTeam.teamId != this.LastAdditionalOrder.source.teamId)			pass = true;
			if (actor.JoinTeam.teamIndex != this.LastAdditionalOrder.source.teamIndex)			pass = true;
			if (this.LastAdditionalOrder.source.categoryUid != 2)			pass = true;

			if (pass)
			{
				return false;
			}
			
			dstSlotIndex = this.LastAdditionalOrder.source.slotId;
			return true;
		}

		/// <summary>
		/// \~japanese 追加行動の有無
		/// </summary>
		public bool TryReceiveAdditionalAction()
		{
			return (0 < AdditionalOrderList.Count);
		}

		/// <summary>
		/// \~japanese 行動順一覧から先頭の追加行動を接続取得する ... 死亡しているターゲットのチェックも行う
		/// </summary>
		public bool TryInterruptAdditionalAction()
		{
			if (null == this.escalator)
			{
				return false;
			}

			//死亡判定
			additionalOrderData.Orders.RemoveAll(x => x.action.actor.IsKnockOut);

			// Orders from knocked-out actors were just removed, so an empty list here can mean
			// that every pending order's actor is down.
			if (0 >= AdditionalOrderList.Count)
			{
				return false;
			}

			// The front is removed before the escalator is asked. If the escalator rejects it, the
			// order is lost, not kept for a retry.
			var front = additionalOrderData.Dequeue();
			if (false == this.escalator.Interrupt(front.action.actor, front.action.actionUid))
			{
				return false;
			}

			this.LastAdditionalOrder = front;
			return true;
		}

		public bool TryLastTurnEnd()
		{
			// Turn end is processed only after RcvTurnEnd is set, and the escalator is cleaned up
			// after the message has been handled.
			if (!this.CanGoToNextTurn())
			{
				return false;
			}

			ReceivedTurnEnd();
			this.escalator.Cleanup();
			return true;
		}

		public void ProcessAction()
		{
			uint phase = 0;
			// The phase from the escalator is the value ExecuteAction receives as its action uid;
			// 0 is raised to 1.
			var next = this.escalator.GetNext(out phase);
			if (null != next)
			{
				this.onTurnActor = next;
				this.TurnBegin();
				if (0 == phase)
				{
					phase = 1;
				}

				//攻撃対象の再抽選
				var tm = BattleManager.Instance.Info.Team;
				// With no attack target the action is skipped, but TurnEnd still runs so the turn
				// moves on.
				if(null != next.TrySetAttackTarget(tm))
				{
					// 行動実行
					ExecuteAction(next, phase);
				}
				this.TurnEnd(next);
			}
		}

		/// <summary>
		/// パッシブの処理
		/// </summary>
		public void ProcessPassive(PassiveProvider provider)
		{
			//先ず発動状況を記録する
			Actor member = null;
			// PreTurnBegin runs for every living member of every team before any passive is
			// queued.
			for (int j = 0; j < TeamIDExtensions.TeamNum; j++)
			{
				Actor[] list = BattleManager.Instance.Info.Team.GetMembers((TeamID)j);
				for (int i = 0; i < list.Length; i++)
				{
					member = list[i];
					if (null == member || member.IsKnockOut)
					{
						continue;
					}

					member.PreTurnBegin();
				}
			}

			//パッシブ行動する者をstandbyActionsへ...
			provider.MightInterrupts(this);

			// 行動実行
			this.ExecuteActions(true);

			//方向 を 制御
			OverallHalfwayPassiveDirectionPushPolicy(this, BattleManager.Instance.Director);
		}

		/// <summary>
		/// Only queues the action; it runs at the next ExecuteActions call.
		/// </summary>
		public bool AddPassive(Actor actor, uint actionUid)
		{
			var act = this.actionPool.GetBlankAction();
			if (!act.Initialize(this.actionPool, actor, actionUid))
			{
				return false;
			}
			PushAction(act);
			return true;
		}

		/// <summary>
		/// 行動を生成して実行する
		/// </summary>
		/// <param name="actor">行動者</param>
		/// <param name="actionUid">行動UID</param>
		private void ExecuteAction(Actor actor, uint actionUid)
		{
			// スタン状態の場合行わない
			uint stunKind = 0;
			bool isStun = actor.IsStun(actionUid, ref stunKind);
			// ただし、1人のみにしか効かず、全体に影響を与えるスタン攻撃があったとき、攻撃を行わせる
			if (isStun && (stunKind == 214))
			{
				isStun = false;
			}
			if (isStun)
			{
				return;
			}

			var act = this.actionPool.GetBlankAction();

			// Any nonzero stunKind, including the 214 case allowed above, makes a short action
			// that builds only the index -1 command.
			if (false == act.Initialize(this.actionPool, actor, actionUid, (0 == stunKind ? false : true)))
			{
				return;
			}
			PushAction(act);

			// default/skillの行動は行うが、passiveは行わない
			this.ExecuteActions(false);
		}

		private void ExecuteActions(bool isPassive = false)
		{
			if (0 >= standbyActions.Count)
			{
				return;
			}

			// 実行した行動を蓄積しながら、standbyActions内で保持しているスキルをすべて実行する
			for (int i = 0; i < standbyActions.Count; i++)
			{
				var action = standbyActions[i];

				// Each command is prepared with the pool (PreProcess), then its units are
				// processed in order, and PostProcess runs last.
				for (int comIdx = 0; comIdx < action.CommandCount; comIdx++)
				{
					//---- ここからバトルコマンドの構成
					var command = action.GetCommand(comIdx); 
					command.PreProcess(actionPool);

					for (int jj = 0; jj < command.UnitCount; jj++)
					{
						var unit = command.GetUnit(jj);

						// The factory's return value replaces the unit, and that result is what
						// CheckPostUnit records.
						unit = this.factory.Process(unit);

						action.CheckPostUnit(unit);
					}

					command.PostProcess();
				}

				if (TeamID.Own == action.From.JoinTeam.teamId)
				{
					// The counter is pre-incremented and reset only by Clear or Initialize. So the
					// talk request fires on the 26th own-team action and on every own action after
					// that.
					if (25 < ++this.turnCount)
					{
						BattleCharaTalkManager.Instance.RequestCharaTalk(10u, null);
					}
				}

				// Ownership moves to logs here, so the ClearAction below only empties the list and
				// does not inactivate the actions.
				this.logs.Add(action);
			}

			this.ClearAction();

			// The passive path skips this; ProcessPassive pushes its own direction afterwards.
			if (!isPassive)
			{
				//方向 を 制御
				OverallHalfwayPushPolicy(this, BattleManager.Instance.Director);
			}
		}

		#region キューの管理
		/// <summary>
		/// Adds to standbyActions only. Callers follow it with ExecuteActions.
		/// </summary>
		private void PushAction(BattleAction action)
		{
			this.standbyActions.Add(action);
		}

		public void ClearAction()
		{
			this.standbyActions.Clear();
		}

		public void Add(Actor actor)
		{
			this.escalator.Add(actor);
		}

		public void Remove(Actor actor)
		{
			this.escalator.Remove(actor);
		}

		public void Clear()
		{
			this.escalator.Clear();
			// turnCount is reset together with the escalator, so the own-team talk threshold
			// starts over.
			this.turnCount = 0u;
		}
		#endregion

		#region 残存筆頭以下のターン管理
		/// <summary>
		/// Every living member of all teams gets TurnBegin before the escalator does.
		/// </summary>
		public void TurnBegin()
		{
			Actor member = null;
			for (int j = 0; j < TeamIDExtensions.TeamNum; j++)
			{
				Actor[] list = BattleManager.Instance.Info.Team.GetMembers((TeamID)j);
				for (int i = 0; i < list.Length; i++)
				{
					member = list[i];
					if (null == member || member.IsKnockOut)
					{
						continue;
					}
					member.TurnBegin();
				}
			}
			this.escalator.TurnBegin();
		}

		/// <summary>
		/// ターン終了処理
		/// 引数を渡されたactorが次のターンの筆頭になる
		/// </summary>
		/// <param name="actor">次のターンの筆頭になるactor</param>
		public void TurnEnd(Actor actor)
		{
			// The actor's own TurnEnd runs before the escalator's, and the escalator is given this
			// actor as the lead of the next turn.
			actor.TurnEnd();
			this.escalator.TurnEnd(actor);
		}

		#endregion

		#region 予約としてスキル・追加攻撃をセットアップ

		/// <summary>
		/// \~japanese アクティブスキル予約をできるかどうか
		/// </summary>
		public bool CanRequestActiveSkill(Actor actor, int slotId, bool needIfLock = true)
		{
			// A request is refused once the wave can end. With needIfLock the slot must not be
			// locked; without it the slot must be full. In both modes a stunned active skill
			// refuses the request.
			if (BattleManager.Instance.CanWaveEnd())
			{
				return false;
			}

			// 自分が行動するのであれば、アクティブスキルはロック中でないこと。（ロック中ならば予約できない）
			if (needIfLock)
			{
				if (actor.ActiveSkill.IsLocked(slotId))
				{
					return false;
				}
			}
			//他人ならば…ロック中であっても入力は受け付けとく。通信遅延すると…ね？
			else
			{
				if (!actor.ActiveSkill.IsFull(slotId))
				{
					return false;
				}
			}

			// スタン状態ならば、予約できない。
			uint stunKind = 0;
			if (actor.IsStunActiveSkill(ref stunKind, true))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// \~japanese コンボ技発動ボタン
		/// </summary>
		public void ComboReady(Actor actor, uint actionParamUid, int slotId)
		{
			if (!this.CanRequestActiveSkill(actor, slotId))
			{
				return;
			}
			// とりあえず常時新規登録する
			int s = slotId;
			int p = (int)actionParamUid;
			int i = actor.JoinTeam.uniqueId;
			PhotonManager.Instance.Send_RpcCommand(1006, true, p, i, TeamIDExtensions.ToInt(actor.JoinTeam.teamId), BattleManager.Instance.NetInfo.TurnCount, slotId,0);
			actor.ActiveSkill.Lock(s);

			var fui = BattleFixUI.Instance;
			if (null != fui)
			{
				fui.SetActiveStandbyImage(actor, true, s, -1);

				if (BattleManager.Instance.Info.User.IsMineActor(actor))
				{
					SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_0004);
				}
			}
		}

		/// <summary>
		/// \~japanese コンボ技発動キャンセルボタン ※この関数を呼ぶ前にコスト返却などを済ませておくこと。
		/// </summary>
		public void ComboReadyCancel(Actor actor, int slotId)
		{
			// Unlocks first so the slot can be requested again. The skill order removal at the end
			// covers the actor's whole team entry, not only this slot.
			actor.ActiveSkill.Unlock(slotId);

			// 予約状態をオフにする
			var fui = BattleFixUI.Instance;
			if (null != fui)
			{
				fui.SetActiveStandbyImage(actor, false, 0, -1);
			}
			if (actor.HasCharging(400u))
			{
				DirectionUtility.OnActionDischarge(actor);
			}

			this.RemoveSkillOrder(actor.JoinTeam.teamId, (uint)actor.JoinTeam.uniqueId);
		}

		/// <summary>
		/// \~japanese コンボ技発動キャンセルボタン ※この関数を呼ぶ前にコスト返却などを済ませておくこと。
		/// </summary>
		public void ComboReadyCancel(Actor actor )
		{
			// Cancels each slot from 0 to GetSlotNum - 1 through the single-slot overload.
			for( int slot = 0; slot < actor.ActiveSkill.GetSlotNum; slot++ )
			{
				ComboReadyCancel( actor, slot );
			}
		}

		/// <summary>
		/// \~japanese 追加攻撃の予約を解除する関数
		/// </summary>
		public void ClearComboStatus()
		{
			additionalOrderData.Clear();
		}

		/// <summary>
		/// \~japanese XT irregular time の行動実行を予約する処理
		/// </summary>
		public void ExtraAttackReady(Actor actor, uint actionUid = 0)
		{
			if (actor.IsKnockOut)
			{
				return;
			}

			// An actionUid of 0 falls back to the actor's lethalActionUid. If that is also 0,
			// nothing is sent.
			if (0 == actionUid)
			{
				actionUid = actor.ActionSettings.lethalActionUid;
			}

			if (0 == actionUid)
			{
				return;
			}

			// スタン状態ならばXT処理を行わない
			uint stunKind = 0;
			if (actor.IsStunExtra(ref stunKind))
			{
				return;
			}

			// とりあえず常時新規登録する
			int p = (int)actionUid;
			int idx = actor.JoinTeam.teamIndex;
			// Unlike RPC 1006, this message identifies the actor by teamIndex, not uniqueId.
			PhotonManager.Instance.Send_RpcCommand(1007, true, p, idx, TeamIDExtensions.ToInt(actor.JoinTeam.teamId), BattleManager.Instance.NetInfo.TurnCount);

			var fui = BattleFixUI.Instance;
			if (null != fui)
			{
				fui.UpdateExtraSwitchInteraction();
				if (TeamID.Own == actor.JoinTeam.teamId && BattleManager.Instance.Info.User.IsMineActor(actor))
				{
					fui.ReleaseExtraSwitch();
				}
			}
			// The extra gauge stays locked until ExtraAttackReadyCancel calls TryUnlockExtraGauge.
			actor.TryLockExtraGauge();
		}

		public void ExtraAttackReadyCancel(Actor actor)
		{
			actor.TryUnlockExtraGauge();

			// 予約状態をオフにする
			var fui = BattleFixUI.Instance;
			if (null != fui)
			{
				fui.UpdateExtraSwitchInteraction();
				fui.SetEnableExtraSwitch(true, actor);

				if (TeamID.Own == actor.JoinTeam.teamId && BattleManager.Instance.Info.User.IsMineActor(actor))
				{
					fui.ReleaseExtraSwitch();
				}
			}
			if (actor.HasCharging(401u))
			{
				DirectionUtility.OnActionDischarge(actor);
			}
		}

		public void ReadyAction(Actor actor, uint actionUid, long turnCountOnSend, int slotId)
		{
			//全滅したターンに受信した実行要求は正しく実行しない
			//ターン終了を観測していなかったターンの前に自分売ったメッセージは受け付けない
			bool isBlock = this.actionFilter.IsBlock(actor, actionUid, turnCountOnSend);
			// History is recorded only for accepted requests, and only then is the order queued
			// with its slot.
			if (!isBlock)
			{
				this.actionFilter.SetHistory(actor, actionUid, turnCountOnSend);
				this.additionalOrderData.Enqueue(actor, actionUid, slotId);
			}
		}

		public void ReadyActionForSkillOrder(Actor actor, uint actionUid, long turnCountOnSend, int slotId)
		{
			// No filter runs on this path, so every call adds an order, even a duplicate.
			this.additionalOrderData.Enqueue(actor, actionUid, slotId);
		}

		public void CancelActionForSkillOrder(Actor actor, int slotId)
		{
			// Removes every queued order that matches both actor and slot.
			this.additionalOrderData.Remove(actor, slotId);
		}

		/// <summary>
		/// \~japanese XT irregular time の割り込み処理
		/// </summary>
		public void ExtraAttackReady(Actor actor)
		{
			//戦闘終了後はスキップ
			if (BattleManager.Instance.CanWaveEnd())
			{
				return;
			}

			if (null == actor || actor.IsKnockOut)
			{
				return;
			}

			// スタン状態ならばXT処理を行わない
			uint stunKind = 0;
			if (actor.IsStunExtra(ref stunKind))
			{
				return;
			}
			var fui = BattleFixUI.Instance;
			// The switch is disabled before the request goes out. The two-argument overload is
			// called with 0, so lethalActionUid is used and the knock-out and stun checks run
			// again there.
			fui.SetEnableExtraSwitch(false, actor);
			ExtraAttackReady(actor, 0);
		}

		#endregion

		public void PostAction(Actor actor, uint postActionUid)
		{
			// A postActionUid of 0 means there is no follow-up action.
			if (0 != postActionUid)
			{
				var act = this.actionPool.GetBlankAction();
				if (!act.Initialize(this.actionPool, actor, postActionUid))
				{
					return;
				}
				PushAction(act);

				// 実行
				this.ExecuteActions(false);
			}
		}

		/// <summary>
		/// \~japanese ログなどに残っているBattleActionの全体をプッシュする
		/// </summary>
		private void OverallHalfwayPushPolicy(
			BattleActionProcessor processor,
			BattleDirector director)
		{
			// Each logged action is handled in order. Each of its commands gets action and
			// reaction directions, the reaction step records knocked-out actors in deathList, and
			// those actors then get crash directions tied to the action's actor.
			this.deathList.Clear();
			IBattleDirection[] acts = null;
			for (int belongingNumOnLog = 0; belongingNumOnLog < this.logs.Count; belongingNumOnLog++)
			{
				//ログに残っているスキルの数分、実行する。
				Reaction_FireA.isAlreadySetupEffectDirectionOnTurn = false;
				Reaction_Crash.isAlreadySetupEffectDirectionOnTurn = false;
				for (int commandOnActionIndex = 0; commandOnActionIndex < this.logs[belongingNumOnLog].CommandCount; commandOnActionIndex++)
				{
					// BattleCommandを取得
					var tmp_command = logs[belongingNumOnLog].GetCommand(commandOnActionIndex);

					acts = BattleDirectionFactory.CreateActions(tmp_command, director);
					IBattleDirection[][] reactSnaps = BattleDirectionFactory.CreateReactions(tmp_command, this.deathList);
					director.AddRange1OnX(acts, reactSnaps);
				}

				//アクターの撃破演出
				if (0 < this.deathList.Count)
				{
					var info = BattleManager.Instance.Info;
					// The knockout is treated as an exciting finish only when the rival team has
					// lost on the final wave. Only then is the overkill level evaluated instead of
					// staying None.
					bool mayExcite = info.Team.IsLose(TeamID.Rival) && info.Stage.IsFinalWave;
					var excitement = mayExcite ? this.logs[belongingNumOnLog].EvaluateOverKillLevel() : DamageScore.Level.None;
					acts = new IBattleDirection[1]{
						new Nil_Direction(this.logs[belongingNumOnLog].From, BattleDirectionTyming.OnLastInActor),
					};

					var reactSnaps = new IBattleDirection[this.deathList.Count][];
					for (int j = 0; j < this.deathList.Count; j++)
					{
						// The crash is flagged for emphasis if the action was an active skill or
						// an extra attack, or if it was the final-wave finish.
						reactSnaps[j] = new IBattleDirection[1] {
							new Reaction_Crash( this.deathList[j], this.logs[belongingNumOnLog].From, logs[belongingNumOnLog].IsActiveSkill()||logs[belongingNumOnLog].IsExtra()||mayExcite, excitement )
						};
					}
					director.AddRange1OnX(acts, reactSnaps);
					this.deathList.Clear();
				}

				//一つ処理を終えたら戻し効果を切る
				if (logs[belongingNumOnLog].IsActiveSkill())
				{
					// Active skills get a cleanup direction scheduled at OnLastOfAll after their
					// other directions.
					director.Add(new CleanupActiveSkill(BattleDirectionTyming.OnLastOfAll, new Actor[] { this.logs[belongingNumOnLog].From }));
				}
			}

			if (BattleManager.Instance.Info.Team.IsDecisionEnd())
			{
				director.Add(new TimeWait(1.0f, null, BattleDirectionTyming.OnLastOfAll));
			}

			// The actions are inactivated only after all their directions have been built from
			// their commands.
			this.ClearLogs();

			var ownMapEffector = BattleManager.Instance.Views.GetMapEffector(TeamID.Own);
			var rivalMapEffector = BattleManager.Instance.Views.GetMapEffector(TeamID.Rival);

			ownMapEffector.Unlock();
			rivalMapEffector.Unlock();
		}

		/// <summary>
		/// \~japanese パッシブ発動の演出をプッシュする
		/// </summary>
		private void OverallHalfwayPassiveDirectionPushPolicy(
			BattleActionProcessor processor,
			BattleDirector director)
		{
			var exec = new IBattleDirection[1]{ new Nil_Direction(null, BattleDirectionTyming.OnLastOfAll)
			};

			// Slots are indexed by member position across all teams in team order. Null or
			// knocked-out members leave their slot null but still advance the index, so later
			// members keep their positions.
			var reactSnaps = new IBattleDirection[10][];
			uint reactAllocControl = 0U;

			//パッシブ発動したunitをプッシュする
			Actor member = null;
			for (int j = 0; j < TeamIDExtensions.TeamNum; j++)
			{
				Actor[] list = BattleManager.Instance.Info.Team.GetMembers((TeamID)j);
				for (int i = 0; i < list.Length; i++)
				{
					member = list[i];
					if (null == member || member.IsKnockOut)
					{
						reactAllocControl += 1;
						continue; //null確定で要素数が合致しないのはまずいので、allocだけ回すことに。
					}
					reactSnaps[reactAllocControl++] = new IBattleDirection[1] { new Reaction_Passive(member, this.effectHistory) };
				}
			}

			director.AddRange1OnX(exec, reactSnaps);
		}

		/// <summary>
		/// ログを全てクリアする
		/// </summary>
		public void ClearLogs()
		{
			for (int i = 0; i < this.logs.Count; i++)
			{
				this.logs[i].Inactive();
			}
			this.logs.Clear();
		}

		/// <summary>
		/// \~japanese ターン開始後すぐのスタータスアイコン演出実行
		/// </summary>
		public void PostTurnEnd()
		{
			if (null == this.onTurnActor || this.onTurnActor.IsKnockOut)
			{
				return;
			}

			// The count is read once before the loop because each Dequeue shrinks the history for
			// this actor.
			for (int i = this.effectHistory.GetCount(this.onTurnActor), startOfsBounds = 0; startOfsBounds < i; startOfsBounds++)
			{
				var effectResult = this.effectHistory.Dequeue(this.onTurnActor);

				DirectionUtility.SwitchStatusEffectIcon(this.onTurnActor, effectResult.actionDefUid, true);
			}
		}

		/// <summary>
		/// \~japanese ターン終了を送る
		/// </summary>
		public void SendTurnEnd()
		{
			// The flag stops repeat sends until ReceivedTurnEnd clears it.
			if ( !BattleManager.Instance.NetInfo.SendTurnEndRPC)
			{
				PhotonManager.Instance.Send_RpcCommand(1001, true, BattleManager.Instance.NetInfo.TurnCount );
				BattleManager.Instance.NetInfo.SendTurnEndRPC = true;//RPC送り直してはいけない

				this.skillOrderService.OnSendTurnEnd();
			}
		}

		/// <summary>
		/// \~japanese ターン終了メッセージは受け取った
		/// </summary>
		public void ReceivedTurnEnd()
		{
			BattleManager.Instance.NetInfo.SendTurnEndRPC = false;	// 一回流れたら、必ず送りなおせるようにする
			BattleManager.Instance.NetInfo.AddReferenceTurn();

			// The skill order service is told first. Then the front of the additional order queue,
			// read with GetFront and not removed, names the actor and slot the service should
			// lock.
			this.skillOrderService.OnReceivedTurnEnd();

			// 技発動予約での処理
			AdditionalActionOrder.OrderData additionalOrder = new AdditionalActionOrder.OrderData();
			// リスト先頭を参照
			if (this.additionalOrderData.GetFront(ref additionalOrder))
			{
				// 先頭の情報を使って管理情報内の当該行動情報をロックする
				this.skillOrderService.MightLockListFront(additionalOrder.action.actor, additionalOrder.source.slotId);
			}
		}

		/// <summary>
		/// \~japanese ターン終了メッセージを受信したか確認、ターンを進めて良いか
		/// </summary>
		public bool CanGoToNextTurn()
		{
			// Depends only on the network flag; nothing here checks local queues.
			return BattleManager.Instance.NetInfo.RcvTurnEnd;
		}

		/// <summary>
		/// \~japanese スキル順制御のステータスリセット
		/// </summary>
		public void ResetSkillOrder()
		{
			if (null == this.skillOrderService)
			{
				return;
			}
			this.skillOrderService.ResetStatus();
		}

		/// <summary>
		/// \~japanese 各キャラクターのスキル情報を生成
		/// </summary>
		public SkillOrderProvider CreateSkillOrderProvider(SkillProperty property, ISkillControl control)
		{
			if (null == this.skillOrderService)
			{
				return null;
			}

			return this.skillOrderService.CreateProvider(property, control);
		}

		/// <summary>
		/// \~japanese 各キャラクターのスキル情報を取り除く
		/// </summary>
		public void RemoveSkillOrderProvider(TeamID id, uint inTeamUniqueId, int slotIndex)
		{
			if (null == this.skillOrderService)
			{
				return;
			}
			this.skillOrderService.RemoveProvider(id, inTeamUniqueId, slotIndex);
		}

		/// <summary>
		/// \~japanese スキル順受け取り
		/// </summary>
		public bool ReceiveSkillOrder(TeamID id, uint inTeamUniqueId, int slotId, uint actionParamUid, long turnCount)
		{
			if (null == skillOrderService)
			{
				return false;
			}

			// The filter applies only to actors the local user does not own while alive. The
			// owner's own requests are passed to the service without a duplicate check.
			var actor = BattleManager.Instance.Info.Team.FindMemberFromTeamUniqueId(id, (int)inTeamUniqueId);

			if(false == BattleManager.Instance.Info.User.IsAliveOwner(actor) )
			{
				bool isBlock = this.actionFilter.IsBlock(actor, actionParamUid, turnCount);
				if (isBlock)
				{
					return false;
				}

				this.actionFilter.SetHistory(actor, actionParamUid, turnCount);
			}
			
			return skillOrderService.Receive(id, inTeamUniqueId, slotId, actionParamUid, turnCount);
		}

		/// <summary>
		/// \~japanese スキル順鍵情報の削除
		/// </summary>
		public void RemoveUsedSkillOrder()
		{
			if (null == skillOrderService)
			{
				return;
			}

			// Uses LastAdditionalOrder, so call this only after TryInterruptAdditionalAction has
			// succeeded; before that its actor is null.
			skillOrderService.UnlockListFront();

			var actor = this.LastAdditionalOrder.action.actor;
			skillOrderService.RemoveOrder(actor.JoinTeam.teamId, (uint)actor.JoinTeam.uniqueId, this.LastAdditionalOrder.source.slotId);
		}

		/// <summary>
		/// \~japanese スキル順鍵を取り除く
		/// </summary>
		public void RemoveSkillOrder(TeamID id, uint inTeamUniqueId)
		{
			if (null == skillOrderService)
			{
				return;
			}

			skillOrderService.RemoveOrder(id, inTeamUniqueId);
		}

		/// <summary>
		/// \~japanese オーバーフローせずにスキル順に入り込める状態かチェック
		/// </summary>
		public bool CanOrderSkill(Actor actor, int slotIndex)
		{
			if (null == this.skillOrderService)
			{
				return false;
			}

			// Uses the actor's team and uniqueId as the key, as the other skill-order calls do.
			return skillOrderService.CanOrderWithoutOverflow(actor.JoinTeam.teamId, (uint)actor.JoinTeam.uniqueId, slotIndex);
		}

		/// <summary>
		/// \~japanese スキル順には関係なく、キャラクターのスキル順リストにデータを入れる
		/// </summary>
		public void OrderSkill(Actor actor, int slotIndex)
		{
			if (null == this.skillOrderService)
			{
				return;
			}

			skillOrderService.Order(actor.JoinTeam.teamId, (uint)actor.JoinTeam.uniqueId, slotIndex);
		}

		/// <summary>
		/// \~japanese ターン終了のコマンドを受け付けた事の通知
		/// </summary>
		public void OnProcessTurnEndCommand()
		{
			if (null != this.skillOrderService)
			{
				this.skillOrderService.OnProcessTurnEndCommand();
			}
		}
	}
}
