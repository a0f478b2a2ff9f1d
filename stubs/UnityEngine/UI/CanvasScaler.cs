// Stand-in for UnityEngine.UI.CanvasScaler: keeps its settings.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Nothing reads these settings, whereas Unity's scaler rescales the canvas from them.
	/// </summary>
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ScaleWithScreenSize = 1 }

		public enum ScreenMatchMode { MatchWidthOrHeight }

		public ScaleMode uiScaleMode { get; set; }

		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);

		public ScreenMatchMode screenMatchMode { get; set; }

		public float matchWidthOrHeight { get; set; }
	}
}
