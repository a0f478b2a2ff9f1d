/*
 * Handlers that each turn an EventCommandArgs into one tutorial effect. Each static MakeParameter
 * packs settings into the args' generic slots: signed0 and signed1 hold 0/1 flags or an enum
 * index, unsigned0 and unsigned1 hold message ids, and callback holds an action. The matching
 * Execute reads the same slots, so the two must agree on the layout. Dispose only drops the
 * references a handler holds.
 */
using Message;
using UnityEngine;
using UnityEngine.Events;
using Tiger.OutGame;
using System;
using brivovio;

namespace Tiger.InGame.Tutorial.EventCommands
{
	public class SuspendFlow : IEventCommand
	{
		private BattleManager battleManager;


		public SuspendFlow(BattleManager battleManager)
		{
			this.battleManager = battleManager;
		}

		public static EventCommandArgs MakeParameter(bool isSuspend)
		{
			var args = new EventCommandArgs();
			args.signed0 = isSuspend ? 1 : 0;
			return args;
		}

		public void Execute(EventCommandArgs args)
		{
			battleManager.IsSuspend = IsSuspend(args);
		}

		public void Dispose()
		{
			battleManager = null;
		}

		private bool IsSuspend(EventCommandArgs args)
		{
			// Any nonzero value counts as suspended, not just the 1 that MakeParameter writes.
			return 0 != args.signed0;
		}
	}

	public class OpenDialog : IEventCommand
	{
		private ScriptDialogControl dialog;
		private MessageManager messenger;


		public OpenDialog(ScriptDialogControl controlTo, MessageManager messenger)
		{
			this.dialog = controlTo;
			this.messenger = messenger;
		}

		public static EventCommandArgs MakeParameter(bool hasButton, bool isDisableBlocker, uint titleMessageId, uint bodyMessageId, UnityAction onClickedEvent)
		{
			var args = new EventCommandArgs();
			args.signed0 = hasButton ? 1 : 0;
			args.signed1 = isDisableBlocker ? 1 : 0;
			args.unsigned0 = titleMessageId;
			args.unsigned1 = bodyMessageId;
			args.callback = onClickedEvent;
			return args;
		}

		public void Execute(EventCommandArgs args)
		{
			// The message ids are resolved to text at execution time, not when the parameter is
			// built.
			var title = messenger.GetMessage(args.unsigned0);
			var body = messenger.GetMessage(args.unsigned1);
			// These checks compare with 1 exactly, unlike the other handlers' nonzero test;
			// MakeParameter only writes 0 or 1, so the result is the same.
			dialog.Show(1 == args.signed0, 1 == args.signed1, title, body, args.callback);
		}

		public void Dispose()
		{
			messenger = null;
			dialog = null;
		}
	}

	public class AttendUI : IEventCommand
	{
		public enum Target
		{
			ActiveSkillButton,
			ExtraSwitch,
			ExtraButton,
			AutoButton,
			Reinforcement,
		}
		/// <summary>
		/// The array is indexed by the Target enum's order, so ActiveSkillButton maps to the first
		/// name and Reinforcement to the last; a new Target needs a name at the same position.
		/// </summary>
		private static readonly string[] ReferenceNames = new string[] { "ActiveSkills", "SkillSwitcher", "ExtraAttacks", "AutoButton", "Reinforcements" };
		private static readonly int TargetEnumLength = System.Enum.GetNames(typeof(Target)).Length;


		private UIAttention attendant;



		public AttendUI(UIAttention attendant)
		{
			this.attendant = attendant;
		}

		public static EventCommandArgs MakeParameter(Target attendTo, UnityAction onClicked)
		{
			var args = new EventCommandArgs();
			args.signed0 = (int)attendTo;
			args.callback = onClicked;
			return args;
		}

		public void Execute(EventCommandArgs args)
		{
			var index = GetIndex(args);
			if(index < 0)
			{
				return ;
			}
			// The button-block timing change and enabling the back key happen only when the
			// attention switch succeeds.
			if (attendant.TrySwitch(AttendUI.ReferenceNames[index], args.callback))
			{
				var provider = UI.ButtonBlockProvider.Instance;
				if (null != provider)
				{
					provider.ChangeTyming(UI.ButtonBlockTyming.background);
				}
				BackKeyService.Instance.SetEnable(true);
			}
		}

		public void Dispose()
		{
			attendant = null;
		}

		private int GetIndex(EventCommandArgs args)
		{
			// An out-of-range value yields -1 and Execute does nothing; for example, signed0 = 5
			// against five names returns -1.
			if (0 <= args.signed0 && args.signed0 < ReferenceNames.Length)
			{
				return args.signed0;
			}
			return -1;
		}
	}

	public class BlockInteraction : IEventCommand
	{
		private BlockerControl blocker;
		/// <summary>
		/// This tracks the blocker's visibility so that Show and Hide are only called on a change.
		/// </summary>
		private bool isShow;
		private Color defaultBlockerColor = Color.gray;


		public BlockInteraction(BlockerControl blocker)
		{
			this.blocker = blocker;
			// Hiding the blocker here makes its state match isShow = false, and the colour
			// captured next is restored whenever a visible block is requested.
			this.blocker.Hide();
			this.isShow = false;
			this.defaultBlockerColor = blocker.blockerColor; ;
		}

		public static EventCommandArgs MakeParameter(bool isBlock, bool isStealth = false)
		{
			var args = new EventCommandArgs();
			args.signed0 = isBlock ? 1 : 0;
			args.signed1 = isStealth ? 1 : 0;
			return args;
		}

		public void Execute(EventCommandArgs args)
		{
			if (null != blocker)
			{
				if (IsBlock(args))
				{
					// The colour is updated even while the blocker is already shown, so switching
					// between stealth and visible blocking recolours it without calling Show
					// again.
					blocker.blockerColor = IsStealth(args) ? Color.clear : defaultBlockerColor;
					if (!isShow)
					{
						blocker.Show(null);
						isShow = true;
					}
				}
				else
				{
					if (isShow)
					{
						blocker.Hide();
						isShow = false;
					}
				}
			}
		}

		public void Dispose()
		{
			blocker = null;
			isShow = false;
		}

		private bool IsBlock(EventCommandArgs args)
		{
			return 0 != args.signed0;
		}

		private bool IsStealth(EventCommandArgs args)
		{
			return 0 != args.signed1;
		}
	}

	public class FlagSwitch : IEventCommand
	{
		private UnityAction<bool> setTo;


		public FlagSwitch(UnityAction<bool> setTo)
		{
			this.setTo = setTo;
		}

		public static EventCommandArgs MakeParameter(bool isEnable)
		{
			var args = new EventCommandArgs();
			args.signed0 = isEnable ? 1 : 0;
			return args;
		}

		public void Execute(EventCommandArgs args)
		{
			// With no callback the command does nothing.
			if(null == setTo)
			{
				return;
			}
			setTo.Invoke(IsEnable(args));
		}

		public void Dispose()
		{
			setTo = null;
		}

		private bool IsEnable(EventCommandArgs args)
		{
			return 0 != args.signed0;
		}
	}

	public class ForceMaxExtraGauge : IEventCommand
	{
		private TeamInfo team;


		public ForceMaxExtraGauge(TeamInfo team)
		{
			this.team = team;
		}

		public static EventCommandArgs MakeParameter()
		{
			return new EventCommandArgs();
		}

		public void Execute(EventCommandArgs args)
		{
			// Every team index below TeamNum is scanned, skipping empty slots, knocked-out members
			// and members without an extra gauge. Each remaining member's extra gauge is charged
			// by TBFixedDecimal.One, and its gauge display is refreshed.
			for (var i = 0; i < TeamIDExtensions.TeamNum; ++i)
			{
				var members = BattleManager.Instance.Info.Team.GetMembers((TeamID)i);
				for (var j = 0; j < members.Length; ++j)
				{
					if (null == members[j] || members[j].IsKnockOut)
					{
						continue;
					}
					if (false == members[j].HasExtra)
					{
						continue;
					}
					members[j].Extra.Charge(TBFixedDecimal.One);
					BattleManager.Instance.Views.FixUI.MightApplyGauges(members[j]);
				}
			}
		}

		public void Dispose()
		{
			team = null;
		}
	}
}
