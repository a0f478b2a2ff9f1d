/*
 * Shows a lobby player's name beside a fill bar and percentage label that start at zero and follow
 * SetProgress.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame{
	public class TipsProgressBar : MonoBehaviour {
		[SerializeField]
		private Image _progressBar;
		[SerializeField]
		private Text _progressText;
		[SerializeField]
		private Text _playerName;
		private Photon.LobbyPlayer _player;

		void Start(){
			SetProgress (0);
		}

		public void SetPlayer(Photon.LobbyPlayer player){
			this._player = player;
			this._playerName.text = _player.PlayerName;
		}

		public void SetProgress(float progress){
			progress = Mathf.Clamp01 (progress);
			// プログレスバーのイメージと表示textをセットする
			_progressBar.fillAmount = progress;
			// For example, 0.4567 shows as 45.67%, and inputs outside 0 to 1 are clamped first.
			_progressText.text = string.Format ("{0:0.00}%", progress * 100);
		}
	}
}
