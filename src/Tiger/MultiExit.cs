/*
 * Ends a multiplayer battle. Result staging is requested unless the player retired. On a normal
 * end, Close calls OnKpi first, which records whether the player's deck member is alive. OnGame
 * then sets the result type by host or guest, fills the result data, goes to the Result scene and
 * resets the Photon callback handler. Retire returns to the multiplayer room menu and leaves the
 * room instead.
 */
using System;
using Tiger.InGame.UI;
using Tiger.OutGame;
using Tiger.Common;
using Tiger.Photon;

namespace Tiger
{
    namespace InGame
    {
        /// <summary>
        /// バトルシーン終了時の挙動(マルチの対象ステージ)
        /// </summary>
        public class MultiExit : IModeExit, IDisposable
        {
            /// <summary>
            /// バトルシーンのリザルト系演出のために、リザルト情報の用意が必要かどうかを返す
            /// </summary>
            public bool NeedsResultStaging(bool isRetire)
            {
                return (false == isRetire);
            }

            /// <summary>
            /// 戦闘終了時の処理
            /// </summary>
            public void OnGame()
            {
                HeaderControl.ClearState();

				// Both result types are wins, chosen only by whether this client is the host.
				var result = (GameStatus.IsHost)
					? ResultData.ResultType.MultiHost_Win : ResultData.ResultType.MultiGuest_Win;

				this.FixResult(result);

                // リザルトへ遷移する
                GameControl.GotoScene("Result", false, false, false, HeaderControl.StaminaType.Stamina, 0, 0, true, 15f, 100f, null);

				// リザルト送信がなくなったので、ここで戻る先のハンドラをここで上書きします
				PhotonManager.Instance.ResetCallBackHandler();
			}

            /// <summary>
            /// 戦闘終了時のkpi送信の処理
            /// </summary>
            public void OnKpi()
			{
				var manager = BattleManager.Instance;
				// The player's own team slot comes from LobbyData.MyDeckIndex.
				bool isAlive = manager.Info.Team.IsAlive(TeamID.Own, (uint)Tiger.Photon.LobbyData.Instance.MyDeckIndex);
				// 生存状態をリザルトに伝える
				Tiger.OutGame.ResultData.current.SetKpiData_Multi(isAlive);
            }

            /// <summary>
			/// リタイア時の処理
			/// </summary>
			public void OnRetire()
			{
				// Unlike OnGame, retire does not touch ResultData and leaves the Photon room.
				HeaderControl.ClearState();
			
				// バトル後の戻り先は、マルチのルームメニュー
				GameControl.GotoScene("MultiMain", true, true, false, HeaderControl.StaminaType.Stamina, 10007, 0, true, 15f, 100f, null);

				// 切断
				PhotonManager.Instance.ExitRoom();
				
				// スカウト対象であれば、次の戻り先もスカウトへ
				PhotonManager.Instance.ResetCallBackHandler();
			}

            public void Dispose()
            {
                
            }
        }
    }
}
