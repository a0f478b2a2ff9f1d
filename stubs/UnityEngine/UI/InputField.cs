// Stand-in for UnityEngine.UI.InputField: text set on it passes through onValidateInput and the
// character limit; a click focuses it until it is disabled.
using System;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler
	{
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		string m_Text = "";

		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

		public OnValidateInput onValidateInput { get; set; }

		public int characterLimit { get; set; }

		public bool isFocused { get; private set; }

		public string text
		{
			get { return m_Text; }
			set
			{
				string input = value ?? "";
				if (characterLimit > 0 && input.Length > characterLimit)
					input = input.Substring(0, characterLimit);
				if (onValidateInput != null)
				{
					StringBuilder kept = new StringBuilder();
					foreach (char c in input)
					{
						char accepted = onValidateInput(kept.ToString(), kept.Length, c);
						if (accepted != '\0')
							kept.Append(accepted);
					}
					input = kept.ToString();
				}
				if (input == m_Text)
					return;
				m_Text = input;
				onValueChanged.Invoke(m_Text);
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
				return;
			isFocused = true;
		}

		protected override void OnDisable()
		{
			isFocused = false;
		}
	}
}
