/*
 * Ends a raid battle. No result staging is requested, so Close skips the model handoff. A normal
 * end and a retire both clear the header and go back to the raid selection scene with the RaidBP
 * stamina type. Both then leave the Photon room. Nothing is recorded for KPI. Raid results are
 * shown earlier, because Clear and Failure move raids to RaidResult.
 */
using System;

namespace Tiger
{
    namespace InGame
    {
        /// <summary>
        /// バトルシーン終了時の挙動(レイドの対象ステージ)
        /// </summary>
        public class RaidModeExit : IModeExit, IDisposable
        {
            /// <summary>
            /// バトルシーンのリザルト系演出のために、リザルト情報の用意が必要かどうかを返す
            /// </summary>
            public bool NeedsResultStaging(bool isRetire)
            {
                return false;
            }

            /// <summary>
            /// 戦闘終了時の処理
            /// </summary>
            public void OnGame()
            {
                OutGame.HeaderControl.ClearState();

                // Raidセレクトに戻る
                OutGame.GameControl.GotoScene("Raid_002" , true, true, false, OutGame.HeaderControl.StaminaType.RaidBP , 10000, 0, true, 15f, 100f, null);
                
                // 切断
                Photon.PhotonManager.Instance.ExitRoom();
            }

            /// <summary>
            /// 戦闘終了時のkpi送信の処理
            /// </summary>
            public void OnKpi()
            {
                //何もしない(記録しない)
            }

            /// <summary>
            /// リタイア時の処理
            /// </summary>
            public void OnRetire()
            {
                // Retire takes the same path as a normal end.
                OnGame();
            }

            public void Dispose()
            {
                
            }
        }
    }
}
