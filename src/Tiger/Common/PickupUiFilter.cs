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
			Vector2 min = Vector2.zero;
			Vector2 max = Vector2.zero;
			if (target != null)
			{
				Canvas canvas = target.GetComponentInParent<Canvas>();
				Camera cam = (canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay) ? null : canvas.worldCamera;
				var corners = new Vector3[4];
				target.GetWorldCorners(corners);
				min = ToViewport(RectTransformUtility.WorldToScreenPoint(cam, corners[0]));
				max = ToViewport(RectTransformUtility.WorldToScreenPoint(cam, corners[2]));
			}
			Place(panels[0], new Vector2(0f, max.y), Vector2.one);
			Place(panels[1], Vector2.zero, new Vector2(1f, min.y));
			Place(panels[2], new Vector2(0f, min.y), new Vector2(min.x, max.y));
			Place(panels[3], new Vector2(max.x, min.y), new Vector2(1f, max.y));
		}

		static Vector2 ToViewport(Vector2 screen)
		{
			return new Vector2(screen.x / Screen.width, screen.y / Screen.height);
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
