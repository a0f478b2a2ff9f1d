// Stand-in for UnityEngine.UI.ScrollRect: keeps its content, viewport and scroll position;
// onValueChanged fires when the position changes.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

		public RectTransform content { get; set; }

		public RectTransform viewport { get; set; }

		public bool horizontal { get; set; } = true;

		public bool vertical { get; set; } = true;

		public Vector2 normalizedPosition
		{
			get { return m_NormalizedPosition; }
			set
			{
				Vector2 v = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
				if (v == m_NormalizedPosition)
					return;
				m_NormalizedPosition = v;
				onValueChanged.Invoke(v);
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return m_NormalizedPosition.x; }
			set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
		}

		public float verticalNormalizedPosition
		{
			get { return m_NormalizedPosition.y; }
			set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
		}
	}
}
