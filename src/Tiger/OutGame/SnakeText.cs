/*
 * Writes a head string, then a tail string wrapped in a rich-text size tag, into each target Text.
 * The head and tail setters both go through SetText, so changing either one rewrites every target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    /// <summary>
    /// ヘビのような文字列装飾用のスクリプト。
    /// </summary>
    [AddComponentMenu("UI/Tiger/Snake Text")]
    public class SnakeText : MonoBehaviour
    {
        public string head
        {
            get
            {
                return _head;
            }

            set
            {
                SetText(value, _tail);
            }
        }

        public string tail
        {
            get
            {
                return _tail;
            }

            set
            {
                SetText(_head, value);
            }
        }

        void OnValidate()
        {
            // Inspector edits are re-applied only in play mode.
            if (Application.isPlaying)
            {
                SetText(_head, _tail);
            }
        }

        /// <summary>
        /// 前部と後部の装飾
        /// </summary>
        /// <param name="head"></param>
        /// <param name="tail"></param>
        public void SetText(string head, string tail)
        {
            _head = head;
            _tail = tail;

            // Both values are stored before the null check, so they take effect on the next call
            // once targets exist.
            if (targetText == null) { return; }
            for (var i = 0; i < targetText.Length; i++)
            {
                // With head "AB", tailFontSize 20 and tail "C", each text becomes
                // AB<size=20>C</size>.
                targetText[i].text = string.Format("{0}<size={1}>{2}</size>", head, tailFontSize, tail);
            }
        }


        [SerializeField]
        private string _head;
        [SerializeField]
        private string _tail;

        public int tailFontSize;  //テイルのフォントサイズ

        public Text[] targetText;  //目標テキスト
    }
}
