using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	/// <summary>
	/// The raid BP gauge of the header, which HeaderControl shows in place of the stamina gauge.
	/// </summary>
	public class RaidBPDisplayControl : MonoBehaviour
	{
		public Text bpText;

		public void SetBp(uint bp)
		{
			if (bpText != null) bpText.text = bp.ToString();
		}
	}
}
