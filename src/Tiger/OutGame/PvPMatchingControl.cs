using System.Collections;
using UnityEngine;
using Caltenex.WebNetwork;
using DBaccessor;

namespace Tiger.OutGame
{
	/// <summary>
	/// Root of the PvPmatching scene: draws the match's stage, shows the rival picked on the deck
	/// screen for a while, then starts the battle, which reads the rival from here.
	/// </summary>
	public class PvPMatchingControl : MonoBehaviour
	{
		public static NwoFriendDeck rivalDeck;
		public static uint rivalFavoriteCardUid;

		[SerializeField]
		private float _showSeconds = 3.0f;

		IEnumerator Start()
		{
			StageSelectRecord.current.Stage = DB.Instance.PvPBattleStageLottery.GetRandomStage();
			yield return new WaitForSeconds(_showSeconds);
			GameControl.GotoScene("Battle", false, false, false);
		}
	}
}
