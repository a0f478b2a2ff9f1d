// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic: colour, material and raycast target holders.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		Color m_Color = Color.white;

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		/// <summary>
		/// Unset, this gives null; Unity returns the graphic's default material.
		/// </summary>
		public Material material { get; set; }

		public bool raycastTarget { get; set; } = true;

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}
	}

	public abstract class MaskableGraphic : Graphic { }
}
