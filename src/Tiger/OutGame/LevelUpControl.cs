/*
 * Shows a level change. Zero hides the object, and only positive values show the up icon. The
 * "+#;-#;" format gives "+3" for 3, "-2" for -2 and an empty string for 0.
 */
using UnityEngine;
using UI = UnityEngine.UI;

namespace Tiger.OutGame
{
	public class LevelUpControl : MonoBehaviour {
		public UI.Image upIcon;
		public UI.Text upNumber;

        int _number;

        //	レベルアップ外部設定値
        public int number{
        	get{ return _number; }
            set{
                _number = value;
                gameObject.SetActive(_number != 0);
                upIcon.gameObject.SetActive(0 < _number );
                upNumber.text = _number.ToString("+#;-#;");
            }
        }
	}
}
