// Stand-in for UnityEngine.UI.Image and RawImage: sprite/texture holders.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		float m_FillAmount = 1f;

		public Sprite sprite { get; set; }

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}

		// Sizes the rect to the sprite's pixel size.
		public void SetNativeSize()
		{
			if (sprite == null)
				return;
			rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }

		public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
	}
}
