// Stand-in for UnityEngine.UI.Toggle and ToggleGroup: isOn fires onValueChanged when it changes; a group
// keeps one toggle on at a time and never all off.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		bool m_IsOn;
		ToggleGroup m_Group;

		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

		public Graphic graphic { get; set; }

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null)
					m_Group.UnregisterToggle(this);
				m_Group = value;
				if (m_Group != null && IsActive())
				{
					m_Group.RegisterToggle(this);
					if (m_IsOn)
						m_Group.NotifyToggleOn(this);
				}
			}
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set { Set(value); }
		}

		void Set(bool value)
		{
			if (m_IsOn == value)
				return;
			m_IsOn = value;
			if (m_Group != null && IsActive())
			{
				// The last toggle on stays on.
				if (m_IsOn || !m_Group.AnyTogglesOn())
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this);
				}
			}
			// Unity invokes onValueChanged after any change, even when the group keeps the last
			// toggle on; this stub then sends no callback.
			if (m_IsOn == value)
				onValueChanged.Invoke(m_IsOn);
		}

		/// <summary>
		/// This stub lets any pointer button toggle; Unity's Toggle reacts only to the left button.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
				return;
			isOn = !isOn;
		}

		protected override void OnEnable()
		{
			if (m_Group != null)
			{
				m_Group.RegisterToggle(this);
				if (m_IsOn)
					m_Group.NotifyToggleOn(this);
			}
		}

		protected override void OnDisable()
		{
			if (m_Group != null)
				m_Group.UnregisterToggle(this);
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		readonly List<Toggle> m_Toggles = new List<Toggle>();

		internal void RegisterToggle(Toggle toggle)
		{
			if (!m_Toggles.Contains(toggle))
				m_Toggles.Add(toggle);
		}

		internal void UnregisterToggle(Toggle toggle)
		{
			m_Toggles.Remove(toggle);
		}

		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle other in m_Toggles.ToArray())
			{
				if (other != toggle)
					other.isOn = false;
			}
		}

		internal bool AnyTogglesOn()
		{
			return m_Toggles.Any(t => t.isOn);
		}

		public IEnumerable<Toggle> ActiveToggles()
		{
			return m_Toggles.Where(t => t.isOn);
		}
	}
}
