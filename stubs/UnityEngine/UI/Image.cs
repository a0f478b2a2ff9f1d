// Stand-in for UnityEngine.UI.Image and RawImage: sprite/texture holders.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

		float m_FillAmount = 1f;

		public Sprite sprite { get; set; }

		public Sprite overrideSprite { get; set; }

		public Type type { get; set; }

		public FillMethod fillMethod { get; set; } = FillMethod.Radial360;

		public bool preserveAspect { get; set; }

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}

		// Sizes the rect to the sprite's pixel size.
		public void SetNativeSize()
		{
			Sprite s = overrideSprite ?? sprite;
			if (s == null)
				return;
			rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }

		public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
	}
}
