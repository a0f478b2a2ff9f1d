using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Tiger.Photon;

namespace Tiger.OutGame
{
	/// <summary>
	/// The full-screen loading tips before a battle: a progress gauge and, in a multiplayer battle,
	/// the names of the other players.
	/// </summary>
	public class TipsFullScreenControl : MonoBehaviour
	{
		public Image gauge;
		public Text percent;
		public Text[] playerNames;
		public Image[] playerGauges;

		private float progress;
		private List<LobbyPlayer> others = new List<LobbyPlayer>();

		public void SetProgress(float value)
		{
			progress = Mathf.Clamp01(value);
			if (gauge != null) gauge.fillAmount = progress;
			if (percent != null) percent.text = string.Format("{0}%", (int)(progress * 100));
		}

		public float GetProgress()
		{
			return progress;
		}

		public void SetOtherPlayer(Dictionary<int, LobbyPlayer> others)
		{
			if (playerNames == null)
			{
				return;
			}
			this.others.Clear();
			int i = 0;
			if (others != null)
			{
				foreach (var player in others.Values)
				{
					if (i >= playerNames.Length) break;
					this.others.Add(player);
					playerNames[i].text = player.PlayerName;
					playerNames[i].gameObject.SetActive(true);
					i++;
				}
			}
			for (; i < playerNames.Length; i++)
			{
				playerNames[i].gameObject.SetActive(false);
			}
		}

		// Shows how far another player's loading has got.
		public void SetOtherProgress(LobbyPlayer player)
		{
			int i = others.IndexOf(player);
			if (i < 0 || playerGauges == null || i >= playerGauges.Length)
			{
				return;
			}
			playerGauges[i].fillAmount = Mathf.Clamp01(player.Indicator);
		}
	}
}
