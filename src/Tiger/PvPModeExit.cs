/*
 * Ends a PvP battle. Result staging is always requested, so Close prepares result models even on
 * retire. Retire calls OnGame, so both paths fill the result data with PvP_Win or PvP_Lose from
 * GameStatus.IsWin. Both then go to the Result scene. Nothing is recorded for KPI, and the Photon
 * room is not left here.
 */
using System;
using Tiger.InGame.UI;
using Tiger.OutGame;
using Tiger.Common;

namespace Tiger
{
    namespace InGame
    {
        /// <summary>
        /// バトルシーン終了時の挙動(PvPの対象ステージ)
        /// </summary>
        public class PvPModeExit : IModeExit, IDisposable
        {
            /// <summary>
            /// バトルシーンのリザルト系演出のために、リザルト情報の用意が必要かどうかを返す
            /// </summary>
            public bool NeedsResultStaging(bool isRetire)
            {
				// リタイア時もリザルト情報を用意する (#12149)
				return true;
            }

            /// <summary>
            /// 戦闘終了時の処理
            /// </summary>
            public void OnGame()
            {
                HeaderControl.ClearState();

				// A retired player who has not won gets PvP_Lose.
				var result = (GameStatus.IsWin)
					? ResultData.ResultType.PvP_Win : ResultData.ResultType.PvP_Lose;

				// Must run before the scene change so the Result scene finds its data.
				this.FixResult(result);

				// リザルトへ遷移する
				GameControl.GotoScene("Result", false, false, false, HeaderControl.StaminaType.Stamina, 0, 0, true, 15f, 100f, null);
			}

            /// <summary>
            /// 戦闘終了時のkpi送信の処理
            /// </summary>
            public void OnKpi()
            {

			}

			/// <summary>
			/// リタイア時の処理
			/// </summary>
			public void OnRetire()
			{
				// OnGame()にリダイレクト (#12149)
				OnGame();
			}

            public void Dispose()
            {
                
            }
        }
    }
}
