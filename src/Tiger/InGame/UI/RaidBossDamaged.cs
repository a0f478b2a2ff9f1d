/*
 * Shows the raid boss's total damage as text and replays an animation on each update. The object
 * is only active during raid battles.
 */
using UnityEngine;
using UnityEngine.UI;
using Tiger.OutGame;

namespace Tiger.InGame.UI
{
    /// <summary>レイドボス総ダメージ表示</summary>
    public class RaidBossDamaged : MonoBehaviour
    {
        [SerializeField]
        private Text _damagedText = null;
        private const string DAMAGED_TEXT_INIT = "0";
        [SerializeField]
        private CompositeAnimator _damageAnimator = null;

        // 総ダメージ（初期値）
        private int _totalDamage = 0;

        public int TotalDamage
        {
            get { return _totalDamage; }
        }

        /// <summary>
        /// Outside raid battles the whole object is deactivated. Inside, the text restarts at "0".
        /// </summary>
        public void Initialize()
        {
            // レイドバトル時のみ表示する
            if (Common.GameStatus.IsRaid)
            {
                // レイドボスの総ダメージ用のサーバ通信で「被ダメージ」の値を使うので、 
                // ここに書かれている最大ダメージ値は無視する
                _damagedText.text = DAMAGED_TEXT_INIT;
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>レイドボスの被ダメージを適用する</summary>
        /// <param name="totalDamage">レイドボス被ダメージ</param>
        public void ApplyBossTotalDamage(int totalDamage)
        {
            // Negative totals are ignored. A missing text field also drops the update, so
            // _totalDamage stays unchanged.
            if ( _damagedText == null || 0 > totalDamage)
            {
                return;
            }

            // 現在のレイドボス総ダメージを更新する
            _totalDamage = totalDamage;
            _damagedText.text = _totalDamage.ToString();

            if (_damageAnimator == null)
            {
                return;
            }

            // 再生
            _damageAnimator.Replay();
        }
    }
}
