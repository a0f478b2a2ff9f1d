// Stand-in for the layout components of UnityEngine.UI: they keep their settings (no layout is computed).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();

		/// <summary>
		/// Empty here; Unity's layout groups place their children vertically in this call.
		/// </summary>
		public void SetLayoutVertical() { }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);

		public Vector2 spacing { get; set; }

		public int constraintCount { get; set; } = 2;
	}

	public class ContentSizeFitter : UIBehaviour { }
}
