/*
 * Ends a battle with no result screen. It clears the header state, goes to the Home scene and
 * leaves the Photon room. Retire follows the same path, and nothing is recorded for KPI.
 */
using System;
using Tiger.OutGame;
using Tiger.Photon;

namespace Tiger.InGame
{
    /// <summary>
    /// そのまま終了するIModeExit(特別イベントステージなど用)
    /// </summary>
    public class NilExit : IModeExit, IDisposable {
        /// <summary>
        /// そのまま使用されることを想定(リザルト系演出は非対応)
        /// </summary>
        public bool NeedsResultStaging( bool isRetire ) {
            return false;
        }

        public void OnGame() {
            // ホームへ遷移する
			HeaderControl.ClearState();
			// The scene change is started before the room is left; both happen in the same call.
			GameControl.GotoScene("Home", true, false, false, HeaderControl.StaminaType.Stamina, 1, 0, true, 15f, 100f, null);

			// 切断
			PhotonManager.Instance.ExitRoom();
		}

        public void OnKpi() {
            //何もしない(記録しない)
        }

        public void OnRetire() {
			OnGame();
        }

        public void Dispose() {
            //なし
        }
	}
}
