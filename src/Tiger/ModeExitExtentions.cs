/*
 * Fills the shared result data before the Result scene loads. FixResult sends take-down info and
 * replaces the challenge list with fresh data from the battle. It also stores the battle time and
 * result type. MultiExit and PvPModeExit call it from OnGame just before the Result scene change.
 */
using UnityEngine;
using System.Collections.Generic;
using Tiger.InGame.UI;
using Tiger.OutGame;
using Tiger.Common;

namespace Tiger
{
    namespace InGame
    {
        /// <summary>
        /// バトルシーン終了時の挙動用拡張メソッド郡
        /// </summary>
        public static class ModeExitExtentions
        {
            /// <summary>
			/// リザルトにデータを送る(マルチとPvP用)
            /// <para>勝敗判定の後condition番号を設定したあと使用することを想定</para>
			/// </summary>
            /// <param name="self"></param>
			/// <param name="resultType">リザルト演出表示の際、バトルの終わり方を指定する</param>
            public static void FixResult(this IModeExit self, ResultData.ResultType resultType)
            {
                // A null exit writes nothing.
                if (null == self) return;

                var manager = BattleManager.Instance;
				var resultData = Tiger.OutGame.ResultData.current;

				// リザルト画面用にスペシャル敵エネミー取り壊しカウント情報を送信（リザルト側で取り出せるように保存しておく）
				manager.Info.Drop.SendTakeDownTankInfo();
				// チャレンジ数情報をリザルトに送る
				// Direction1秒1Cap制御に関しては、メソッド内で行っています。
				resultData.ChallengeList.Clear();
				// GetSendData returns the challenge entries and hands back the battle time through
				// its out parameter.
				int BattleTime = 0;
				// Cleared and refilled from index 0, so entries from an earlier battle never
				// remain.
				resultData.ChallengeList.InsertRange(0, manager.Challange.GetSendData(out BattleTime));
				resultData.SetBattleTime(BattleTime);
				resultData.SetResultType(resultType);
            }
        }
    }
}
