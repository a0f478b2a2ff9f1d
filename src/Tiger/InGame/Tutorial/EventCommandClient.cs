/*
 * Maps each tutorial EventCommand to one handler built from the objects in InitializeDesc and
 * forwards Execute calls to it. Three commands share the FlagSwitch handler type, each wrapping a
 * different bool callback.
 */
using System.Collections.Generic;
using Tiger.OutGame;
using UnityEngine.Events;

namespace Tiger.InGame.Tutorial
{
	public class EventCommandClient : System.IDisposable
	{
		public struct InitializeDesc
		{
			public BattleManager battle;
			public Message.MessageManager message;
			public UIAttention attendant;
			public ScriptDialogControl dialog;
			public BlockerControl blocker;
			public UnityAction<bool> lockFunction;
			public UnityAction<bool> immuneFunction;
			public UnityAction<bool> extraGaugeChargeDisableFunction;
		}


		private Dictionary<EventCommand, IEventCommand> commandDictionary = new Dictionary<EventCommand, IEventCommand>();



		public EventCommandClient(InitializeDesc desc)
		{
			// Dictionary.Add throws on a repeated key, so each command can be registered only
			// once.
			commandDictionary.Add(EventCommand.DisableChargeExtraGauge, new EventCommands.FlagSwitch(desc.extraGaugeChargeDisableFunction));
			commandDictionary.Add(EventCommand.ForceMaxExtraGauge, new EventCommands.ForceMaxExtraGauge(desc.battle.Info.Team));
			commandDictionary.Add(EventCommand.BlockInteraction, new EventCommands.BlockInteraction(desc.blocker));
			commandDictionary.Add(EventCommand.AttendUI, new EventCommands.AttendUI(desc.attendant));
			commandDictionary.Add(EventCommand.OpenDialog, new EventCommands.OpenDialog(desc.dialog, desc.message));
			commandDictionary.Add(EventCommand.SuspendFlow, new EventCommands.SuspendFlow(desc.battle));
			commandDictionary.Add(EventCommand.UniqueLockSwitch, new EventCommands.FlagSwitch(desc.lockFunction));
			commandDictionary.Add(EventCommand.ImmuneOnDyingForOwn, new EventCommands.FlagSwitch(desc.immuneFunction));
		}

		public void Execute(EventCommand command, EventCommandArgs args)
		{
			IEventCommand cmd = null;
			// A command with no registered handler is silently ignored.
			if (commandDictionary.TryGetValue(command, out cmd) == false)
			{
				return;
			}
			cmd.Execute(args);
		}

		public void Dispose()
		{
			// The null check makes a second Dispose a no-op; each handler is disposed before the
			// dictionary is dropped.
			if (commandDictionary != null)
			{
				foreach (var cmd in commandDictionary)
				{
					cmd.Value.Dispose();
				}
				commandDictionary.Clear();
				commandDictionary = null;
			}
		}
	}
}
