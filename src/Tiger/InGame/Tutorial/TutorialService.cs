/*
 * Runs a fixed, ordered script of tutorial events during a battle; each EventSetting pairs trigger
 * conditions with commands. MightExecuteEventCommands, which is called from outside, checks only
 * the event at currentIndex, runs all its commands through EventCommandClient once every trigger
 * matches, and then advances. Dialog, attention and suspend commands set hasControl, which holds
 * the script until a CloseEvent variant, passed as the dialog or attention callback, resets
 * blocking and suspension and releases control. The flag commands write IsUniqueLock,
 * IsImmuneOnDyingForOwn and IsDisableChargeExtraGauge, which the battle can read through
 * ToolBox.TutorialOption.
 */
using System.Collections.Generic;
using System.Linq;
using Tiger.InGame.Conditions;
using Tiger.OutGame;
using UnityEngine;

namespace Tiger.InGame.Tutorial
{
	public struct EventSetting
	{
		public ICondition[] triggers;
		public EventCommandSetting[] commands;

		public static EventSetting Create(ICondition[] triggers, EventCommandSetting[] commands)
		{
			EventSetting es;
			es.triggers = triggers;
			es.commands = commands;
			return es;
		}
	}

	public struct EventCommandSetting
	{
		public EventCommand command;
		public EventCommandArgs args;

		public static EventCommandSetting Create(EventCommand command, EventCommandArgs args)
		{
			EventCommandSetting sc;
			sc.command = command;
			sc.args = args;
			return sc;
		}
	}

	public class TutorialService : MonoBehaviour
	{
		private struct CloseEventConfiguration
		{
			public bool enableBlockInteraction;
			public bool enableSuspendFlow;
		}


		[SerializeField]
		private UIAttention attendant;
		[SerializeField]
		private ScriptDialogControl dialog;
		[SerializeField]
		private BlockerControl blocker;
		/// <summary>
		/// The command client is null until Start has finished waiting.
		/// </summary>
		private EventCommandClient commander;
		private EventSetting[] events;
		/// <summary>
		/// This is the index of the next event to try; each event runs at most once, and the index
		/// never moves back.
		/// </summary>
		private int currentIndex = 0;
		private bool hasControl = false;
		private bool isInitialized = false;
		/// <summary>
		/// Starting true means CloseEvent does nothing until an event with commands has run, and a
		/// second close callback for the same event is ignored.
		/// </summary>
		private bool isInvokedCloseEvent = true;


		public bool HasControl
		{
			get
			{
				// Both flags must hold. After an attention-only event, hasControl is true with no
				// dialog open, so this reports false even though the script is still held.
				return (hasControl && dialog.IsOpen);
			}
		}

		public bool IsUniqueLock
		{
			get;
			private set;
		}

		public bool IsImmuneOnDyingForOwn
		{
			get;
			private set;
		}

		public bool IsDisableChargeExtraGauge
		{
			get;
			private set;
		}

		/// <summary>
		/// Start cannot proceed until this has run and set isInitialized; a missing attendant is
		/// skipped.
		/// </summary>
		public void Initialize(TutorialConfiguration configuration)
		{
			if (null != attendant)
			{
				attendant.Initialize(configuration);
			}
			isInitialized = true;
		}

		private System.Collections.IEnumerator Start()
		{
			hasControl = false;
			// As a coroutine, Start re-checks CanStart each frame before building anything.
			yield return new WaitUntil(CanStart);
			var desc = new EventCommandClient.InitializeDesc();
			desc.battle = BattleManager.Instance;
			desc.message = Message.MessageManager.Instance;
			desc.attendant = attendant;
			desc.dialog = dialog;
			desc.lockFunction = SetEnableUniqueLock;
			desc.immuneFunction = SetEnableImmuneForOwn;
			desc.extraGaugeChargeDisableFunction = SetDisableChargeExtraGauge;
			desc.blocker = blocker;
			commander = new EventCommandClient(desc);
			CreateEventList();

			// The service is registered last, after the command client and event list exist.
			BattleManager.Instance.ToolBox.TutorialOption = this;
		}

		private void OnDestroy()
		{
			if (commander != null)
			{
				commander.Dispose();
				commander = null;
			}
			blocker = null;
			attendant = null;
			dialog = null;
			events = null;
			currentIndex = 0;
			isInvokedCloseEvent = true;
			hasControl = false;
			isInitialized = false;
		}

		private bool CanStart()
		{
			return null != BattleManager.Instance &&
					null != BattleManager.Instance.Info &&
					null != BattleManager.Instance.ToolBox &&
					null != Message.MessageManager.Instance &&
					isInitialized;
		}

		/// <summary>
		/// These setters are handed to the FlagSwitch handlers as callbacks, so the flag commands
		/// write these properties.
		/// </summary>
		private void SetEnableUniqueLock(bool isEnable)
		{
			IsUniqueLock = isEnable;
		}

		private void SetEnableImmuneForOwn(bool isEnable)
		{
			IsImmuneOnDyingForOwn = isEnable;
		}

		private void SetDisableChargeExtraGauge(bool isDisable)
		{
			IsDisableChargeExtraGauge = isDisable;
		}

		public void MightExecuteEventCommands()
		{
			// Once the last event has run, further calls do nothing.
			if (events.Length <= currentIndex)
			{
				return;
			}
			if (dialog.IsOpen || hasControl)
			{
				return;
			}
			var desc = events[currentIndex];
			// An Unconditional trigger fires on the first call after the previous event releases
			// control.
			if (false == desc.triggers.All(x => x.IsMatch()))
			{
				return;
			}
			foreach (var command in desc.commands)
			{
				commander.Execute(command.command, command.args);
				if (IsNeedCloseEventCommand(command.command))
				{
					this.hasControl = true;
				}
			}
			// An event with no commands leaves the close guard alone, so there is nothing to
			// close.
			if (desc.commands.Length > 0)
			{
				isInvokedCloseEvent = false;
			}
			++currentIndex;
		}

		/// <summary>
		/// Only these commands hold the script until a close callback; blocking and the flag
		/// switches do not.
		/// </summary>
		private bool IsNeedCloseEventCommand(EventCommand command)
		{
			switch (command)
			{
				case EventCommand.AttendUI:
				case EventCommand.OpenDialog:
				case EventCommand.SuspendFlow:
					return true;
			}
			return false;
		}

		private void CloseEvent(CloseEventConfiguration configuration)
		{
			// Only the first close callback after an event has any effect.
			if (isInvokedCloseEvent)
			{
				return;
			}
			isInvokedCloseEvent = true;
			attendant.MightReplaceToOrigin();
			dialog.Close();
			// Blocking and suspension are set from the configuration only after the highlight is
			// restored and the dialog close is requested.
			commander.Execute(EventCommand.BlockInteraction, EventCommands.BlockInteraction.MakeParameter(configuration.enableBlockInteraction));
			commander.Execute(EventCommand.SuspendFlow, EventCommands.SuspendFlow.MakeParameter(configuration.enableSuspendFlow));
			this.hasControl = false;
		}

		/// <summary>
		/// The three variants differ only in what stays on after closing: nothing, blocking only,
		/// or both blocking and suspension.
		/// </summary>
		private void CloseEvent_Default()
		{
			var configure = new CloseEventConfiguration();
			configure.enableBlockInteraction = false;
			configure.enableSuspendFlow = false;
			CloseEvent(configure);
		}

		private void CloseEvent_EnableBlockInteraction()
		{
			var configure = new CloseEventConfiguration();
			configure.enableBlockInteraction = true;
			configure.enableSuspendFlow = false;
			CloseEvent(configure);
		}

		private void CloseEvent_EnableBlockInteractionAndSuspendFlow()
		{
			var configure = new CloseEventConfiguration();
			configure.enableBlockInteraction = true;
			configure.enableSuspendFlow = true;
			CloseEvent(configure);
		}

		private void CreateEventList()
		{
			// Array order is play order. For example, the turn-3 event unlocks, blocks visibly,
			// opens a dialog and suspends the flow, which sets hasControl. Closing that dialog
			// runs CloseEvent_EnableBlockInteractionAndSuspendFlow, which keeps both on but
			// releases control. The next call then fires the Unconditional ActiveSkillButton
			// highlight, whose CloseEvent_Default later unblocks and resumes.
			this.events = new EventSetting[]
			{
				//ターンベースバトル始まってすぐ、敵が攻撃する直前
				EventSetting.Create
				(
					new ICondition[]
					{
						new BattleFlowProgress(BattleManager.Instance, BattleProgress.BeforeMarchTanks, 1)
					},
					new EventCommandSetting[]
					{
						EventCommandSetting.Create(EventCommand.DisableChargeExtraGauge, EventCommands.FlagSwitch.MakeParameter(true)),
						EventCommandSetting.Create(EventCommand.UniqueLockSwitch, EventCommands.FlagSwitch.MakeParameter(true)),
						EventCommandSetting.Create(EventCommand.BlockInteraction, EventCommands.BlockInteraction.MakeParameter(true, true)),
						EventCommandSetting.Create(EventCommand.ImmuneOnDyingForOwn, EventCommands.FlagSwitch.MakeParameter(true)),
					}
				),
				
				//3ターン目必殺技のゲージが溜まり、攻撃選択が行える状態になった直後
				EventSetting.Create
				(
					new ICondition[]
					{
						new BattleFlowProgress(BattleManager.Instance, BattleProgress.BeforeTurnEnd, 3)
					},
					new EventCommandSetting[]
					{
						EventCommandSetting.Create(EventCommand.UniqueLockSwitch, EventCommands.FlagSwitch.MakeParameter(false)),
						EventCommandSetting.Create(EventCommand.BlockInteraction, EventCommands.BlockInteraction.MakeParameter(true, false)),
						EventCommandSetting.Create
						(
							EventCommand.OpenDialog,
							EventCommands.OpenDialog.MakeParameter(true, true, 12941, 12942, CloseEvent_EnableBlockInteractionAndSuspendFlow)
						),
						EventCommandSetting.Create(EventCommand.SuspendFlow, EventCommands.SuspendFlow.MakeParameter(true)),
					}
				),
				
				//強調するボタンは攻撃選択開放
				EventSetting.Create
				(
					new ICondition[]
					{
						Unconditional.Instance
					},
					new EventCommandSetting[]
					{
						EventCommandSetting.Create
						(
							EventCommand.AttendUI,
							EventCommands.AttendUI.MakeParameter(EventCommands.AttendUI.Target.ActiveSkillButton, CloseEvent_Default)
						),
					}
				),

				//1ターンキルを達成させて次の行動を促す
				//ターンベースバトル終了した直後
				EventSetting.Create
				(
					new ICondition[]
					{
						new BattleFlowProgress(BattleManager.Instance, BattleProgress.BeforeMarchTanks, 2)
					},
					new EventCommandSetting[]
					{
						EventCommandSetting.Create(EventCommand.BlockInteraction, EventCommands.BlockInteraction.MakeParameter(true, true)),
						EventCommandSetting.Create(EventCommand.ImmuneOnDyingForOwn, EventCommands.FlagSwitch.MakeParameter(false)),
					}
				),
				EventSetting.Create
				(
					new ICondition[]
					{
						new BattleFlowProgress(BattleManager.Instance, BattleProgress.DefeatOwn, 1)
					},
					new EventCommandSetting[]
					{
						EventCommandSetting.Create(EventCommand.BlockInteraction, EventCommands.BlockInteraction.MakeParameter(true, false)),
						EventCommandSetting.Create
						(
							EventCommand.OpenDialog,
							EventCommands.OpenDialog.MakeParameter(true, true, 12945, 12946, CloseEvent_EnableBlockInteractionAndSuspendFlow)
						),
						EventCommandSetting.Create(EventCommand.SuspendFlow, EventCommands.SuspendFlow.MakeParameter(true)),
					}
				),

				//強調するのは敵の次の一手
				EventSetting.Create
				(
					new ICondition[]
					{
						Unconditional.Instance
					}, new EventCommandSetting[]
					{
						EventCommandSetting.Create
						(
							EventCommand.AttendUI,
							EventCommands.AttendUI.MakeParameter(EventCommands.AttendUI.Target.Reinforcement, CloseEvent_Default)
						),
					}
				),
				
				//援軍が終わってお互い動く直前
				EventSetting.Create
				(
					new ICondition[]
					{
						Unconditional.Instance
					},
					new EventCommandSetting[]
					{
						EventCommandSetting.Create(EventCommand.BlockInteraction, EventCommands.BlockInteraction.MakeParameter(true, true)),
					}
				),

				//必殺技ゲージが限界突破できる状態になったら、次の行動を促す
				//次のターンの開始直前
				EventSetting.Create
				(
					new ICondition[]
					{
						new BattleFlowProgress(BattleManager.Instance, BattleProgress.AfterSortiePassive, 1)
					},
					new EventCommandSetting[]
					{
						EventCommandSetting.Create(EventCommand.BlockInteraction, EventCommands.BlockInteraction.MakeParameter(true, false)),
						EventCommandSetting.Create(EventCommand.DisableChargeExtraGauge, EventCommands.FlagSwitch.MakeParameter(false)),
						EventCommandSetting.Create(EventCommand.ForceMaxExtraGauge, EventCommands.ForceMaxExtraGauge.MakeParameter()),
						EventCommandSetting.Create
						(
							EventCommand.OpenDialog,
							EventCommands.OpenDialog.MakeParameter(true, true, 14620, 14621, CloseEvent_EnableBlockInteractionAndSuspendFlow)
						),
						EventCommandSetting.Create(EventCommand.SuspendFlow, EventCommands.SuspendFlow.MakeParameter(true)),
					}
				),
				
				//必殺技ボタンを押して押したまま状態になるまで人によって速度異なる
				EventSetting.Create
				(
					new ICondition[]
					{
						Unconditional.Instance
					},
					new EventCommandSetting[]
					{
						EventCommandSetting.Create(EventCommand.BlockInteraction, EventCommands.BlockInteraction.MakeParameter(true, false)),
						EventCommandSetting.Create(EventCommand.AttendUI, EventCommands.AttendUI.MakeParameter(EventCommands.AttendUI.Target.ExtraSwitch, CloseEvent_EnableBlockInteractionAndSuspendFlow)),
					}
				),
				EventSetting.Create
				(
					new ICondition[]
					{
						Unconditional.Instance
					},
					new EventCommandSetting[]
					{
						EventCommandSetting.Create(EventCommand.AttendUI, EventCommands.AttendUI.MakeParameter(EventCommands.AttendUI.Target.ExtraButton, CloseEvent_Default)),
					}
				),
				//もう一回限界突破できる状態になるまで
				EventSetting.Create
				(
					new ICondition[]
					{
						Unconditional.Instance
					},
					new EventCommandSetting[]
					{
						EventCommandSetting.Create(EventCommand.BlockInteraction, EventCommands.BlockInteraction.MakeParameter(true, true)),
					}
					
				),
			};
		}
	}
}
