// Stand-in for UnityEngine.UI.GraphicRaycaster: hits the active raycast-target graphics of its canvas
// whose rectangle on screen holds the pointer; graphics drawn later (lower in the hierarchy) are on top.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Canvas canvas = GetComponent<Canvas>();
			Camera camera = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
			Graphic[] graphics = GetComponentsInChildren<Graphic>();
			Vector3[] corners = new Vector3[4];
			for (int i = 0; i < graphics.Length; i++)
			{
				Graphic graphic = graphics[i];
				if (!graphic.raycastTarget || !graphic.IsActive() || graphic.rectTransform == null)
					continue;
				graphic.rectTransform.GetWorldCorners(corners);
				Vector2 min = RectTransformUtility.WorldToScreenPoint(camera, corners[0]);
				Vector2 max = RectTransformUtility.WorldToScreenPoint(camera, corners[2]);
				Vector2 p = eventData.position;
				if (p.x < Mathf.Min(min.x, max.x) || p.x > Mathf.Max(min.x, max.x) || p.y < Mathf.Min(min.y, max.y) || p.y > Mathf.Max(min.y, max.y))
					continue;
				resultAppendList.Add(new RaycastResult { gameObject = graphic.gameObject, depth = canvas.sortingOrder * 10000 + i });
			}
		}
	}
}
