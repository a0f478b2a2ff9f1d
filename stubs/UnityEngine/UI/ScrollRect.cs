// Stand-in for UnityEngine.UI.ScrollRect: keeps its content, viewport and scroll position (0 to 1).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

		public RectTransform content { get; set; }

		public RectTransform viewport { get; set; }

		public bool vertical { get; set; } = true;

		/// <summary>
		/// The position is only stored and the content never moves, unlike Unity.
		/// </summary>
		public Vector2 normalizedPosition
		{
			get { return m_NormalizedPosition; }
			set { m_NormalizedPosition = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y)); }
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
