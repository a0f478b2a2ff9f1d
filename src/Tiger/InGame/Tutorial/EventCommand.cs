using UnityEngine;
using UnityEngine.Events;

namespace Tiger.InGame.Tutorial
{
	// The tutorial's event commands, each run by the IEventCommand of the same name.
	public enum EventCommand
	{
		SuspendFlow,
		OpenDialog,
		AttendUI,
		BlockInteraction,
		UniqueLockSwitch,
		ForceMaxExtraGauge,
		DisableChargeExtraGauge,
		ImmuneOnDyingForOwn,
	}

	// Arguments of one command; each command's MakeParameter says what the slots mean.
	public class EventCommandArgs
	{
		public int signed0;
		public int signed1;
		public uint unsigned0;
		public uint unsigned1;
		public UnityAction callback;
	}

	public enum UIAttentionCursorPosition
	{
		None,
		LeftTop,
		CenterTop,
		RightTop,
		LeftDown,
		RightDown,
	}

	// UI brought to the front by name, with the controls the cursor points at.
	[System.Serializable]
	public struct UIAttentionGroup
	{
		public string name;
		public RectTransform[] activeRoots;
		public RectTransform[] cursorTargets;
		public UIAttentionCursorPosition cursorPosition;
	}
}
