/*
 * Drives a material from the local position of another transform, using its x, y and z as three
 * animated numbers rather than as a place in space. The Rotate type sends z to a tire rotation
 * value and x, y to a pivot. Other types send x, y to the main texture offset, and the Effect type
 * also sends z to the tint alpha. The material comes from the factory, the Inspector or this
 * object's own renderer at Start, and is written every LateUpdate.
 */
using UnityEngine;

namespace Tiger.InGame {
    /// <summary>
    /// オブジェクトの現在位置をUV座標に割り振って別のオブジェクトに
    /// アニメーションを再生させるクラス
    /// </summary>
    public class ApplyLocalPositionValueToUV : MonoBehaviour {
        static string TEXPROPERTYNAME = "_MainTex";

        [SerializeField]
        private Transform targetTransform = null;   // アニメーション再生させたいオブジェクトのトランスフォーム

        [SerializeField]
        private Material applyTo = null;    // アニメーション再生させたいオブジェクトのマテリアル

        /// <summary>
        /// 再生させるアニメーションの種類
        /// </summary>
        [SerializeField]
        private AnimationType type = AnimationType.Nil;

        /// <summary>
        /// The fields are set right after AddComponent and before Start runs, so a non-null
        /// material here stops Start from falling back to this object's renderer.
        /// </summary>
        public static ApplyLocalPositionValueToUV AddComponent(
            AnimationType type,
            GameObject obj,
            Material applyTo,
            Transform target)
        {
            ApplyLocalPositionValueToUV component = obj.AddComponent<ApplyLocalPositionValueToUV>();
            component.targetTransform   = target;
            component.applyTo           = applyTo;
            component.type              = type;

            return component;
        }

        // Use this for initialization
        private void Start() {
            // Falls back to this object's Renderer only when no material was assigned. Without a
            // Renderer the material stays null and LateUpdate does nothing.
            if (null == applyTo) {
                Renderer rend   = this.gameObject.GetComponent<Renderer>();

                if (null != rend) {
                    applyTo         = rend.material;
                }
            }
        }

        // Update is called once per frame
        private void LateUpdate() {
            // LateUpdate runs after the frame's animation, so the values read are this frame's
            // animated ones. A missing reference or the Nil type skips the frame.
            if (null == applyTo || null == targetTransform || AnimationType.Nil == type ) { return; }

            if(AnimationType.Rotate == type) {
                // set tire rotate
                applyTo.SetFloat("_Tire_Rotate", targetTransform.localPosition.z);

                // 便宜上、位置データは連続する値を扱っているので分解して対応したプロパティに渡している
                // set tire position
                applyTo.SetFloat("_pivot_U", targetTransform.localPosition.x);
                applyTo.SetFloat("_pivot_V", targetTransform.localPosition.y);
            }
            else { // 種類が回転ではない場合
                Vector2 texOffset = Vector2.zero;

                // set lower-body position
                texOffset.x = targetTransform.localPosition.x;
                texOffset.y = targetTransform.localPosition.y;
                applyTo.SetTextureOffset(ApplyLocalPositionValueToUV.TEXPROPERTYNAME, texOffset);

                // エフェクトの場合は不透明度を参照しているのでトランスフォームから置き換えている
                if (AnimationType.Effect == type) {
                    Color c = applyTo.GetColor("_TintColor");
                    // z is written straight into alpha, so the 0.8 above gives a tint alpha of 0.8
                    // while the colour channels are kept.
                    c.a = targetTransform.localPosition.z;
                    applyTo.SetColor("_TintColor", c);
                }
            }
        }
    }
}
