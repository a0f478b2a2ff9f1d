/*
 * Keeps a ground shadow under a followed transform, fading and enlarging it as the transform
 * rises. Awake records the material's starting color and the starting scale and takes the baseline
 * height from Refresh. It then subscribes to LateUpdate, so the shadow updates after the frame's
 * movement while the component is enabled. The subscription is tied to this object's lifetime.
 * Calling Refresh again re-reads the baseline from the current height.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace Tiger.InGame {
	public class TankShadow : MonoBehaviour {
		private const string ColorReferenceName = "_BlackColor";

		[SerializeField, Tooltip("影メッシュ.")]				public MeshRenderer shadow;
		[SerializeField, Tooltip("追従対象のトランスフォーム.")]	private Transform followTo;

		private readonly Color FallOffColor = new Color(1, 1, 1, 0);
		private readonly float FallOffScale = 1.5f;
		[SerializeField, Range(0.01f, 30f), Tooltip("影の消失するローカル高さ")]	private float fallOffLocalHeight = 10f;

		private float defaultLocalHeight = 0.0f; // 基準にするローカル高さ.
		private Color colorOnInitialize = new Color();
		private Vector3 defaultLocalScale = Vector3.one;

		public TankShadow() {
		}

		public void Refresh() {
			this.defaultLocalHeight = (null == this.followTo) ? this.transform.position.y : this.followTo.position.y;
		}
	
		public void ResetShadowTransform() {
			this.transform.localScale		= this.defaultLocalScale;
			this.transform.localRotation	= Quaternion.identity;
			this.transform.localPosition	= Vector3.zero;

			this.shadow.material.SetColor(ColorReferenceName, this.colorOnInitialize);
		}

		private void ApplyShadow() {
			if(null == this.followTo) {
				return;
			}

			// 消えるかの割合を決める.
			float lerpRate = Mathf.Clamp(this.followTo.position.y - this.defaultLocalHeight, 0, this.fallOffLocalHeight) / this.fallOffLocalHeight;

			// 透視度を適用する.
			Color color = Color.Lerp(this.colorOnInitialize, this.FallOffColor, lerpRate);
			this.shadow.material.SetColor(ColorReferenceName, color);

			// スケールを適用する
			this.transform.localScale = defaultLocalScale * Mathf.Lerp(1.0f, this.FallOffScale, lerpRate);
		}

		private void ApplyFollowXZ() {
			if(null != this.followTo) {
				// ローカル座標と回転を追従する.
				var localPosition = this.followTo.position;
				localPosition.y = this.defaultLocalHeight;
				this.transform.position = localPosition;

				TBtransform.SetRotationXYZ(this.transform, 0, this.followTo.rotation.eulerAngles.y, 0);
			}
		}

		private UnityEngine.Color GetColor() {
			return this.shadow.material.GetColor(ColorReferenceName);
		}
	
		private void Awake() {
			this.colorOnInitialize	= this.GetColor();
			defaultLocalScale	= this.transform.localScale;
		
			Refresh();
		
			this.LateUpdateAsObservable().Subscribe(x => {
				if (!this.enabled) {
					return;
				}

				this.ApplyFollowXZ();
				this.ApplyShadow();
			}).AddTo(this);
		}
	}
}
