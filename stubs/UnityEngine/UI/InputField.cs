// Stand-in for UnityEngine.UI.InputField: text set on it passes through onValidateInput and the
// character limit; a click focuses it; losing focus ends the edit.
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
		public class SubmitEvent : UnityEvent<string> { }

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		string m_Text = "";

		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

		public OnValidateInput onValidateInput { get; set; }

		public int characterLimit { get; set; }

		public bool isFocused { get; private set; }

		public Text textComponent { get; set; }

		public Graphic placeholder { get; set; }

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
				if (textComponent != null)
					textComponent.text = m_Text;
				onValueChanged.Invoke(m_Text);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
				return;
			ActivateInputField();
		}

		public void ActivateInputField()
		{
			isFocused = true;
		}

		public void DeactivateInputField()
		{
			if (!isFocused)
				return;
			isFocused = false;
			onEndEdit.Invoke(m_Text);
		}

		protected override void OnDisable()
		{
			DeactivateInputField();
		}
	}
}
