using System.Collections.Generic;
using UnityEngine;
using Tiger.Photon;

namespace Tiger.OutGame
{
	/// <summary>
	/// The full-screen loading tips before a battle: a progress gauge and, in a multiplayer battle,
	/// the names of the other players.
	/// </summary>
	public class TipsFullScreenControl : MonoBehaviour
	{
		public TipsProgressBar progressBar;
		public TipsProgressBar[] playerBars;

		private float progress;
		private List<LobbyPlayer> others = new List<LobbyPlayer>();

		public void SetProgress(float value)
		{
			progress = Mathf.Clamp01(value);
			if (progressBar != null) progressBar.SetProgress(progress);
		}

		public float GetProgress()
		{
			return progress;
		}

		public void SetOtherPlayer(Dictionary<int, LobbyPlayer> others)
		{
			if (playerBars == null)
			{
				return;
			}
			this.others.Clear();
			int i = 0;
			if (others != null)
			{
				foreach (var player in others.Values)
				{
					if (i >= playerBars.Length) break;
					this.others.Add(player);
					playerBars[i].SetPlayer(player);
					playerBars[i].gameObject.SetActive(true);
					i++;
				}
			}
			for (; i < playerBars.Length; i++)
			{
				playerBars[i].gameObject.SetActive(false);
			}
		}

		// Shows how far another player's loading has got.
		public void SetOtherProgress(LobbyPlayer player)
		{
			int i = others.IndexOf(player);
			if (i < 0 || playerBars == null || i >= playerBars.Length)
			{
				return;
			}
			playerBars[i].SetProgress(player.Indicator);
		}
	}
}
