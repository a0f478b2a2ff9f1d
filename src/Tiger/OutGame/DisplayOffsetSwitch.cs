/*
 * Moves this object down by 1000 local units while the target toggle is off and back to its
 * original y while it is on. Awake records the starting y and applies the first state from whether
 * the toggle's object is active; Update then polls toggle.isOn every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame {

    /// <summary>
    /// 表示のオフセットを切り替える
    /// </summary>
    public class DisplayOffsetSwitch : MonoBehaviour
    {
        /// <summary>
        /// 対象のトグル
        /// </summary>
        [Header("Target Toggle")]
        public Toggle toggle;

        /// <summary>
        /// オフセットの初期値
        /// </summary>
        float offsetInit;

        /// <summary>
        /// オフセットを使用しているか
        /// </summary>
        bool _isOffsetBak = false;

        /// <summary>
        /// オフセットの量
        /// </summary>
        float offset = -1000.0f;

        /// <summary>
        /// 初期化
        /// </summary>
        void Awake()
        {
            offsetInit = transform.localPosition.y;
            // _isOffsetBak starts false, so when the toggle object is active this assigns false
            // and nothing moves.
            isOffset = !toggle.gameObject.GetActive();
        }

        /// <summary>
        /// オフセットを使用しているか設定と取得
        /// </summary>
        public bool isOffset
        {
            set
            {
                // The position is only rewritten when the state changes, so polling every frame
                // doesn't overwrite other moves to x or z.
                if (_isOffsetBak != value)
                {
                    // The offset is always applied relative to offsetInit, never added up; for
                    // example, with offsetInit 20 the offset y is 20 + (-1000) = -980, and turning
                    // it off restores 20.
                    transform.localPosition = new Vector3(transform.localPosition.x, offsetInit + (value ? offset : 0.0f), transform.localPosition.z);
                    _isOffsetBak = value;
                }
            }
        }


        void Update()
        {
            // The toggle being on means no offset.
            isOffset = !toggle.isOn;
        }
    }
}
