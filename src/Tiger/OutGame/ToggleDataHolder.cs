/*
 * Pairs a UI Toggle with a data value and forwards each toggle change through onValueChanged,
 * passing the holder and the new state. The data-based methods compare a given value with the
 * stored one via object.Equals to decide whether to switch the toggle, and the int, uint and bool
 * subclasses fix the type so Unity can serialize it.
 */
using System;
using UI = UnityEngine.UI;
using UnityEngine;

namespace Tiger.OutGame
{
	public class ToggleDataHolder<T>
	{
		protected ToggleDataHolder(UI.Toggle toggle, T data)
		{
			_toggle = toggle;
			if (toggle != null)
			{
				_toggle.onValueChanged.AddListener(OnToggle);
			}
			_data = data;
		}

		public UI.Toggle Toggle
		{
			get
			{
				return _toggle;
			}
		}

		public bool IsOn
		{
			get
			{
				return _toggle.isOn;
			}
			set
			{
				OnToggleValueChanged(value);
			}
		}

		public T Data
		{
			get
			{
				return _data;
			}
			set
			{
				_data = value;
			}
		}

		public void ChangeToggleValueByData(T data)
		{
			// Flips the toggle, but only when data equals the stored value.
			ChangeToggleValueByData(data, !IsOn);
		}

		public void ChangeToggleValueByData(T data, bool isOn)
		{
			if (!object.Equals(_data, data))
			{
				return;
			}
			OnToggleValueChanged(isOn);
		}

		public void EqualToToggleValue(T data)
		{
			// Turns the toggle on when data matches the stored value, and off otherwise.
			OnToggleValueChanged(object.Equals(_data, data));
		}

		void OnToggleValueChanged(bool isOn)
		{

			// isOn is written only when the state actually differs.
			if (IsOn == isOn)
			{
				return;
			}

			_toggle.isOn = isOn;

		}

		void OnToggle(bool isOn)
		{
			if (onValueChanged != null)
			{
				onValueChanged(this, isOn);
			}
		}

		[SerializeField]
		UI.Toggle _toggle;
		[SerializeField]
		T _data;

		public Action<ToggleDataHolder<T>, bool> onValueChanged;
	}

	[Serializable]
	public class ToggleIntHolder : ToggleDataHolder<Int32>
	{
		public ToggleIntHolder(UI.Toggle toggle, Int32 data) : base(toggle, data)
		{}
	}

	[Serializable]
	public class ToggleUintHolder : ToggleDataHolder<UInt32>
	{
		public ToggleUintHolder(UI.Toggle toggle, UInt32 data) : base(toggle, data)
		{}
	}

	[Serializable]
	public class ToggleBoolHolder : ToggleDataHolder<Boolean>
	{
		public ToggleBoolHolder(UI.Toggle toggle, Boolean data) : base(toggle, data)
		{}
	}
}
