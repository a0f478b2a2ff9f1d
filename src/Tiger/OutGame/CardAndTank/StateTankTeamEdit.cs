/*
 * Picks a tank for the team being edited. Enter shows the tank table wired to this state's
 * handlers and hides the card table. Tapping an icon stores the choice in
 * PlayerStatus.current.targetTank and leaves through HeaderControl.OnBack. If the tank is already
 * in the arranged deck and is not the tank being switched, the player is asked to confirm first.
 */
using System.Collections;
using UnityEngine;

namespace Tiger.OutGame.CardAndTank
{
	/// <summary>
	/// 編成変更起動。
	/// </summary>
	public class StateTankTeamEdit : MonoBehaviour, StateBase
	{
		/// <summary>
		/// リストコントロール。
		/// </summary>
		public ListControl listControl;

		/// <summary>
		/// 開始。
		/// </summary>
		/// <returns></returns>
		public IEnumerator Enter()
		{
			// Starts targetTank at the tank being switched; OnTeamEdit replaces it only when an
			// icon is chosen.
			PlayerStatus.current.targetTank = PlayerStatus.current.switchedTank;

			// テーブル設定。
			listControl.tankTableControl.gameObject.SetActive(true);
			listControl.tankTableControl.switchButton.gameObject.SetActive(false);
			// Listeners are cleared before adding, so running Enter again does not stack handlers
			// on the shared table.
			listControl.tankTableControl.onHold.RemoveAllListeners();
			listControl.tankTableControl.onHold.AddListener(listControl.OnTankDetail);
			listControl.tankTableControl.onSelect.RemoveAllListeners();
			listControl.tankTableControl.onSelect.AddListener(OnTeamEdit);
			// OnLayout rebuilds the list through OnSort; when the list mode is TankTeamEdit and
			// switchedTank is set, that list begins with a null entry.
			listControl.tankTableControl.OnLayout();
			listControl.tankTableControl.title.text = MessageBuilder.GetMessage(9897);
			listControl.tankTableControl.NoDataText = MessageBuilder.GetMessage(9902);

			listControl.cardTableControl.gameObject.SetActive(false);

			yield return null;
		}

		/// <summary>
		/// 終了。
		/// </summary>
		/// <returns></returns>
		public IEnumerator Exit()
		{
			yield return null;
		}

		/// <summary>
		/// 編成へ戻る。
		/// </summary>
		/// <param name="icon"></param>
		private void OnTeamEdit(TankIconControl icon)
		{
			// ブロック。
			if (GameControl.IsBlocked(icon.gameObject)) return;

			Debug.LogFormat("OnTeamEdit: {0}, {1} -> {2}", PlayerStatus.current.targetPos, PlayerStatus.current.currentTeam.targetCard, icon.tank);

			// A null icon.tank is that empty entry and goes to the else branch, so targetTank
			// becomes null.
			if (icon.tank != null && IsUnit(icon.tank) && icon.tank != PlayerStatus.current.switchedTank)
			{
				// ブロック。
				GameControl.SetBlockObject(null);

				HeaderControl.ShowConfirmDialog(
					MessageBuilder.GetMessage(9908),
					null,
					MessageBuilder.GetMessage(9909),
					MessageBuilder.GetMessage(9910),
					() =>
					{
						PlayerStatus.current.targetTank = icon.tank;
						HeaderControl.OnBack();
					},
					null
				);
			}
			else
			{
				// ブロック。
				GameControl.SetBlockObject(null);

				PlayerStatus.current.targetTank = icon.tank;
				HeaderControl.OnBack();
			}
		}

		/// <summary>
		/// 編成済か。
		/// </summary>
		/// <param name="target"></param>
		/// <returns></returns>
		bool IsUnit(Tank target)
		{
			if (PlayerStatus.current.arrangedDeck != null)
			{
				var deck = PlayerStatus.current.arrangedDeck;
				Team team;
				// The Team out value is not used. With no arrangedDeck, the tank counts as not
				// arranged.
				if (deck.ExistsTank(target.id, out team)) return true;
			}
			return false;
		}
	}
}
