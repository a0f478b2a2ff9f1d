/*
 * Writes the remaining round count into the Text on the same object, using a configurable format
 * string. It is updated through UpdateLeft, which RaidControl wires to a round stream.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
    [RequireComponent(typeof(Text))]
    public class RaidRoundCount : MonoBehaviour
    {

#region Field
        /// <summary>テキストを表示するコンポーネント</summary>
        private Text textField;

        /// <summary>テキストのフォーマット</summary>
        /// <remarks>
        /// {0}にラウンド数が埋め込まれます。
        /// 必ず、{0}を含めてください。
        /// </remarks>
        [SerializeField]
        [Tooltip("表示フォーマット.必ず{0}が含まれてなければならない.")]
        private string format = "残り:<size=36>{0}</size>ターン";
#endregion // Field


#region UnityMessages

        private void Start()
        {
            // 動作に必要なコンポーネントをチェックする。
            // 処理は止めない
            CheckPrerequirement();
        }


#endregion // UnityMessages

#region Methods
        /// <summary>残りラウンド数を更新する。</summary>
        /// <param name="roundCount">残りラウンド数</param>
        public void UpdateLeft( uint roundCount )
        {
            // textFieldが、シーン中に配置した時に
            // nullになってしまうので、外部から呼ばれた時にチェック。
            if ( null == textField )
            {
                // The Text is fetched again on demand, so an update that arrives before Start
                // still finds it.
                textField = GetComponent<Text>();
            }

            if ( null == textField )
            {
                // 表示しなくていいから更新もしない
                return;
            }

            // With the default format, roundCount 3 becomes "残り:<size=36>3</size>ターン". A format
            // without {0} shows no number.
            textField.text = string.Format(format, roundCount);
        }

        /// <summary>動作に必要なコンポーネントがあるかチェックする。</summary>
        /// <returns>動作に必要なコンポーネントがあるか否か</returns>
        bool CheckPrerequirement()
        {
            // Start ignores the result, so a missing Text only means UpdateLeft later does
            // nothing.
            textField = GetComponent<Text>();
            if ( null == textField )
            {
                return false;
            }

            return true;
        }
#endregion // Methods
    }
}
