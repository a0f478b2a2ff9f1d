// Stand-in for UnityEngine.UI.Slider and Scrollbar: values kept within their range; a slider's
// onValueChanged fires when its value changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		float m_MaxValue = 1f;
		float m_Value;

		public SliderEvent onValueChanged { get; set; } = new SliderEvent();

		public float maxValue
		{
			get { return m_MaxValue; }
			set { m_MaxValue = value; Set(m_Value); }
		}

		public float value
		{
			get { return m_Value; }
			set { Set(value); }
		}

		void Set(float input)
		{
			float v = Mathf.Clamp(input, 0f, m_MaxValue);
			if (m_Value == v)
				return;
			m_Value = v;
			onValueChanged.Invoke(v);
		}
	}

	public class Scrollbar : Selectable
	{
		float m_Value;

		public float value
		{
			get { return m_Value; }
			set { m_Value = Mathf.Clamp01(value); }
		}
	}
}
