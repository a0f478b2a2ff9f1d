/*
 * Each frame, when toggle.isOn differs from the tracked state (seeded from GetActive in Awake),
 * the Image and Text are enabled or disabled to match.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	public class NodeEnableByToggle : MonoBehaviour
	{
		public Toggle toggle;

		public Image image;

		public Text text;

		private bool isEnable;

		private void Awake()
		{
			this.isEnable = this.gameObject.GetActive();
		}

		private void Update()
		{
			if (this.isEnable != this.toggle.isOn)
			{
				this.isEnable = !this.isEnable;
				if (this.image != null)
				{
					this.image.enabled = this.isEnable;
				}
				if (this.text != null)
				{
					this.text.enabled = this.isEnable;
				}
			}
		}
	}
}
