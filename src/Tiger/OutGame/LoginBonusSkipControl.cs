/*
 * Decides what the login-bonus scene shows once player status has loaded. While a current bonus
 * exists, it is placed on one of two panels, and the queue pointer moves to the next entry before
 * the panel is shown. Otherwise the player is sent to Home, after an alert when the support coin
 * or support count is positive.
 */
using System.Linq;

using UnityEngine;

using UniRx;



namespace Tiger.OutGame
{
    public class LoginBonusSkipControl : MonoBehaviour
    {

        public LoginBonusControl[] loginBonusPanel;

        void Start()
        {
            // All panels start hidden; assigning loginBonus reactivates the chosen one.
            for (int i = 0; i < loginBonusPanel.Length; ++i)
            {
                loginBonusPanel[i].gameObject.SetActive(false);
            }

            StartCoroutine(LoadData());
        }

        System.Collections.IEnumerator LoadData()
        {
            // プレイヤステータスロードを待つ
            yield return PlayerStatus.current.LoadData();

            OnSkip();
        }

        void OnSkip()
        {
            if (PlayerStatus.current.currentBonus != null)
            {
                // 前のボーナスを表示して

                // 次のボーナスを出すものがあればセットする

                var container = PlayerStatus.current.loginBonus;

                int index = container.IndexOf(PlayerStatus.current.currentBonus);

                Debug.LogWarningFormat("OnSkip: {0}, {1}",
                    index, container.Count, PlayerStatus.current.currentBonus);

                // bonusID 1 uses panel 0 and any other ID uses panel 1, so the array needs at
                // least two entries.
                var ctrl = loginBonusPanel[PlayerStatus.current.currentBonus.bonusID == 0x1 ? 0x0 : 0x1];

                ctrl.loginBonus = PlayerStatus.current.currentBonus;

                // currentBonus advances before ShowLoginBonus runs. ElementAtOrDefault gives null
                // after the last entry, which selects the Home branch on the next pass.
                PlayerStatus.current.currentBonus = container
                    .ElementAtOrDefault(index + 1);

                // 表示して、終了で強制的に戻ってくるように
                ctrl.ShowLoginBonus();
            }
            else
            {
                int coin = PlayerStatus.current.support_coin;
                int count = PlayerStatus.current.support_count;

                if (coin > 0 || count > 0)
                {
                    Debug.LogWarning("OnSkip: Home");

                    string message = Message.MessageManager.Instance.GetMessage(18560, coin, count);
                    string caption = Message.MessageManager.Instance.GetMessage(18559);

                    // The scene change waits one frame after OK is pressed, the same as in the
                    // branch without an alert.
                    HeaderControl.ShowAlertDialog(message, caption, "OK", delegate { Observable.NextFrame().Subscribe(_ => { GameControl.GotoScene("Home", true, false, false, HeaderControl.StaminaType.Stamina, 0x1, 0x0, true, 15f, 100f); }); }, false);
                }
                else
                {
                    // メニューに戻る
                    Observable.NextFrame().Subscribe(_ => { GameControl.GotoScene("Home", true, false, false, HeaderControl.StaminaType.Stamina, 0x1, 0x0, true, 15f, 100f); });
                }
            }
        }
    }
}
