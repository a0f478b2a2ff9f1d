using Tiger.OutGame;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	/// <summary>
	/// カードの衣装表示制御。
	/// </summary>
	public class CardCostumeControl : MonoBehaviour
	{
		/// <summary>
		/// 衣装。
		/// </summary>
		public Image costumeImage;

		/// <summary>
		/// 顔。
		/// </summary>
		public Image faseImage;

		/// <summary>
		/// NEWアイコン。
		/// </summary>
		public Image newIcon;
	}
}
