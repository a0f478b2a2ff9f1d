/*
 * Holds one costume icon's state: the costume id, whether it is shown, whether it is selected, and
 * a NEW mark. Setting display or select recomputes both frames in UpdateDisply, so a hidden icon
 * shows neither frame, while newFlag stores its value and switches every assigned NEW mark object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    public class CostumeIcon : MonoBehaviour
    {
        /// <summary>
        /// 表示する衣装IDの取得とセット
        /// </summary>
        public uint id { get; set; }

        public Image[] icon;

        /// <summary>
        /// Defaults to true; the display property has only a setter, so this value is read only by
        /// UpdateDisply.
        /// </summary>
        private bool _display = true;
        /// <summary>
        /// 表示非表示セット
        /// </summary>
        public bool display { set { _display = value; UpdateDisply(); } }

        private bool _select = false;
        /// <summary>
        /// 選択の取得とセット。
        /// </summary>
        public bool select { get { return _select; } set { _select = value; UpdateDisply(); } }

        /// <summary>
        /// 選択中の表示の枠を表示させる
        /// </summary>
        [SerializeField]
        GameObject selectOn;
        /// <summary>
        /// 選択中じゃない枠を表示
        /// </summary>
        [SerializeField]
        GameObject selectOff;

        /// <summary>
        /// 選択状態表示を反映
        /// </summary>
        private void UpdateDisply()
        {
            if (selectOn!=null)
            {
                // Shown only when displayed and selected; selectOff covers the displayed but
                // unselected case, so at most one frame is active.
                selectOn.SetActive(_display && select);
            }

            if(selectOff!=null)
            {
                selectOff.SetActive(_display && !select);
            }
        }

        private bool _newFlag= false;
        /// <summary>
        /// NEWマークのセットと取得
        /// </summary>
        public bool newFlag { get { return _newFlag; }set { SetNewMark(value); } }

        /// <summary>
        /// NEWマークの表示セット
        /// </summary>
        [SerializeField]
        GameObject[] newMark;
        /// <summary>
        /// NEWマーク表示
        /// </summary>
        /// <param name="active"></param>
        private void SetNewMark(bool active)
        {
            _newFlag = active;
            // The flag is stored before this check, so newFlag reads back the value even when no
            // marks are assigned.
            if (newMark.IsNullOrEmpty())
            {
                return;
            }

            for (int i=0;i< newMark.Length;i++)
            {
                // Unassigned entries are skipped.
                if(newMark[i]==null)
                {
                    continue;
                }
                newMark[i].gameObject.SetActive(active);
            }
        }
    }
}
