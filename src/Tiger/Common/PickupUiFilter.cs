using UnityEngine;
using UnityEngine.UI;

namespace Tiger.Common
{
	/// <summary>
	/// A screen filter with a hole over one UI element: it tints everything else and, when it
	/// blocks, takes the touches that miss the element.
	/// </summary>
	public class PickupUiFilter : MonoBehaviour
	{
		static PickupUiFilter instance;

		public static PickupUiFilter Instance
		{
			get
			{
				if (instance == null)
				{
					var go = new GameObject("PickupUiFilter");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<PickupUiFilter>();
				}
				return instance;
			}
		}

		/// <summary>
		/// Null while no filter is shown.
		/// </summary>
		public Canvas filterCanvas;

		// Top, bottom, left and right of the hole.
		Image[] panels;

		RectTransform target;

		public void SetTarget(RectTransform target)
		{
			SetTarget(target, Color.clear, true);
		}

		public void SetTarget(RectTransform target, Color color, bool isBlock)
		{
			if (filterCanvas == null)
			{
				var go = new GameObject("FilterCanvas");
				go.transform.SetParent(transform, false);
				filterCanvas = go.AddComponent<Canvas>();
				filterCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
				go.AddComponent<GraphicRaycaster>();
				panels = new Image[4];
				for (int i = 0; i < panels.Length; i++)
				{
					var panel = new GameObject("Panel" + i);
					panel.transform.SetParent(go.transform, false);
					panels[i] = panel.AddComponent<Image>();
				}
			}
			this.target = target;
			foreach (var panel in panels)
			{
				panel.color = color;
				panel.raycastTarget = isBlock;
			}
			UpdateFilter();
		}

		/// <summary>
		/// Moves the hole to where the target is now.
		/// </summary>
		public void UpdateFilter()
		{
			if (filterCanvas == null)
			{
				return;
			}
			// The hole in screen fractions; with no target it is empty and the top panel covers all.
			Vector4 hole = target != null ? GetScreenRect(target) : Vector4.zero;
			Vector2 min = new Vector2(hole.x, hole.y);
			Vector2 max = new Vector2(hole.z, hole.w);
			Place(panels[0], new Vector2(0f, max.y), Vector2.one);
			Place(panels[1], Vector2.zero, new Vector2(1f, min.y));
			Place(panels[2], new Vector2(0f, min.y), new Vector2(min.x, max.y));
			Place(panels[3], new Vector2(max.x, min.y), new Vector2(1f, max.y));
		}

		/// <summary>
		/// The target's rectangle on the screen as fractions of the screen size: x and y the lower-left
		/// corner, z and w the upper-right one.
		/// </summary>
		public static Vector4 GetScreenRect(RectTransform target)
		{
			var corners = new Vector3[4];
			target.GetWorldCorners(corners);
			var canvas = target.GetComponentInParent<Canvas>();
			Camera camera = (canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay) ? canvas.worldCamera : null;
			Vector2 min = RectTransformUtility.WorldToScreenPoint(camera, corners[0]);
			Vector2 max = RectTransformUtility.WorldToScreenPoint(camera, corners[2]);
			return new Vector4(min.x / Screen.width, min.y / Screen.height, max.x / Screen.width, max.y / Screen.height);
		}

		// The panel fills the anchored area exactly.
		static void Place(Image panel, Vector2 anchorMin, Vector2 anchorMax)
		{
			RectTransform rt = panel.rectTransform;
			rt.anchorMin = anchorMin;
			rt.anchorMax = anchorMax;
			rt.anchoredPosition = Vector2.zero;
			rt.sizeDelta = Vector2.zero;
		}

		public void DeleteFilter()
		{
			if (filterCanvas != null)
			{
				Destroy(filterCanvas.gameObject);
			}
			filterCanvas = null;
			panels = null;
			target = null;
		}
	}
}
