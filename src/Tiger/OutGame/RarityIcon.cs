using UnityEngine;

namespace Tiger.OutGame
{
	/// <summary>
	/// One rarity star: shown or hidden, plain or golden.
	/// </summary>
	public class RarityIcon : MonoBehaviour
	{
		public GameObject normal;
		public GameObject golden;

		public void SetActiveAndType(bool active, bool isGolden)
		{
			gameObject.SetActive(active);
			if (normal != null) normal.SetActive(!isGolden);
			if (golden != null) golden.SetActive(isGolden);
		}
	}
}
