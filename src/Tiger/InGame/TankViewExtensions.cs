using UnityEngine;

namespace Tiger.InGame {
	/// <summary>
	/// TankViewの拡張です.
	/// </summary>
	public static class TankViewExtensions {
		// 有効かどうか.
		public static bool IsValid(this TankView view) {
			// A disposed view counts as invalid even though the reference is not null.
			return view != null && !view.IsDisposed;
		}

		/// <summary>
		/// フレームイン時の処理を行う.
		/// </summary>
		public static void SetTransformOnFrameIn(this TankView self, Transform locateTo, TeamID id) {
			// 戦車の移動先の取得に成功）
			if(self == null) {
				return;
			}

			var cacheTransform = self.gameObject.transform;

			// アタッチする先.
			cacheTransform.SetParent(locateTo);
			cacheTransform.localPosition	= Vector3.zero;
			// Own (Souei) tanks are turned 180 degrees, as the wave's start turns team 0.
			cacheTransform.localRotation	= (id == TeamID.Own) ? Quaternion.Euler(0f, 180f, 0f) : Quaternion.identity;

			// 表示しちゃいましょう（フレームイン演出中は非表示で処理が来てる）
			self.SetVisible(true);
			self.SetVisibleCrew(true);
		}

		/// <summary>
		/// ステージから降りる.
		/// </summary>
		public static void GetOffFromStage(this TankView self) {
			if(self == null) {
				return;
			}

			// 親を外す.
			self.gameObject.transform.SetParent(null, true);

			// 戦車を消します.
			self.SetVisible(false);
			self.SetVisibleCrew(false);
		}
	}
}
