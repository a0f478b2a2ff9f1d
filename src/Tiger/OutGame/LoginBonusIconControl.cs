/*
 * Holds one calendar day's widgets: its number text, its stamp and its item icon.
 * LoginBonusControl fills them and sets bonusType.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Tiger.OutGame
{
    public class LoginBonusIconControl : MonoBehaviour
    {
        public Text dateNumber;
        public CompositeAnimator stampAnimator;

        public ItemIconControl targetItem;

        public enum LoginBonusType
        {
            None,  // お知らせチェックつき
            Open,  // ログインして、今日もらえる奴
            Done,  // もうもらっているやつ
        }

        LoginBonusType _bonusType;
        public LoginBonusType bonusType
        {
            get
            {
                return _bonusType;
            }

            // Only Done changes the view: the stamp object is shown with its animator disabled.
            // Open and None change nothing here, so setting them never hides a stamp that was
            // shown earlier.
            set
            {
                _bonusType = value;

                switch (bonusType)
                {
                    case LoginBonusType.Done:
                        stampAnimator.enabled = false;
                        stampAnimator.gameObject.SetActive(true);
                        break;

                    case LoginBonusType.Open:
                        break;


                    case LoginBonusType.None:
                        break;
                }
            }
        }
    }
}
