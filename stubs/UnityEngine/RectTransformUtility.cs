// Stand-in for UnityEngine.RectTransformUtility: screen/world conversions through a camera (none means
// screen space) and the pixel rect of a RectTransform.
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
				return new Vector2(worldPoint.x, worldPoint.y);
			Vector3 screen = cam.WorldToScreenPoint(worldPoint);
			return new Vector2(screen.x, screen.y);
		}

		public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
		{
			if (cam != null)
				return cam.ScreenPointToRay(screenPos);
			return new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
		}

		public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas)
		{
			return rectTransform.rect;
		}
	}
}
