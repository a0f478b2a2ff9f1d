/*
 * Builds the 3D space for the winner event. Callers hand Initialize the ground blocks, skydome and
 * tank transforms, which are reparented onto serialized locator points. Initialize also adds a
 * character model control under the character locator and starts a coroutine that wraps the camera
 * animator in an override controller. IsInisialized reports readiness once the character has
 * loaded, or none was requested, and the camera step has set its flag. Because everything is
 * parented under this object, destroying it removes the whole scene.
 */
using UnityEngine;
using UniRx;
using DBaccessor;

namespace Tiger.OutGame
{
	/// <summary>
	/// 凱旋イベントの3D空間を制御するクラス
	/// 空間内にアセットローダーを配置し、それぞれの初期化を行っていく
	/// この凱旋イベントで生成したゲームオブジェクトはこのクラスのオブジェクトの
	/// 子のすべてとして登録されるため、削除時はこのオブジェクトのみ削除する必要がある
	/// </summary>
	public class WinnerEventLocator : MonoBehaviour
	{
		#region Serialize Fields

		[SerializeField, Header("演出用カメラのアニメーター")]
		private Animator	_cameraAnimator		= null;

		[SerializeField, Header("背景(地面)モデル座標"), NamedArray("1番目", "2番目", "3番目")]
		private			Transform[]				_bgGroundModelLocator		= default;

		[SerializeField, Header("背景(空)モデル座標")]
		private			Transform				_bgSkyModelLocator			= default;

		[SerializeField, Header("キャラクターモデル座標")]
		private			Transform				_characterModelLocator		= default;

		[SerializeField, Header("戦車モデル座標"), NamedArray("1台目", "2台目", "3台目", "4台目", "5台目")]
		private			Transform[]				_tankModelLocator			= default;

		#endregion
		#region Private Properties

		private ResultCharacterModelControl	_character						= null;

		/// <summary>
		/// Set only by SetCameraAnimator; IsInisialized needs it true.
		/// </summary>
		private bool		_isFinishedSetCameraOC		= false;

		[SerializeField, Header("キャラクターの各サイズ毎の上げ底する値")]
		private CharacterElevatorOffset	_characterElevatorOffset		= default;

		#endregion
		#region Public Properties

		public ResultCharacterModelControl Character
		{
			get { return _character; }
		}

		/// <summary>
		/// 初期化処理が完了しているかを返すフラグ
		/// </summary>
		public bool IsInisialized => (_character == null || _character.IsLoadEnd()) && _isFinishedSetCameraOC;

		#endregion
		#region MonoBehaviour Methods

		#endregion
		#region Public Methods

		/// <summary>
		/// The camera coroutine is tied to this component's lifetime via AddTo, so destroying the
		/// locator disposes it. The model steps run synchronously. A uid of 0 skips the character
		/// or the camera override.
		/// </summary>
		public void Initialize(Transform[] groundBlocks, Transform skydome, Transform[] tankModels, uint charaUid = 0, uint cameraResUid = 0)
		{
			// カメラのアニメーターオーバーライドコントロールの設定
			// 大きいリソースのためコールチンにして処理
			Observable.FromCoroutine(() => SetCameraAnimator(cameraResUid))
				.Subscribe()
				.AddTo(this);

			// キャラクターのモデルを取得して設置
			SetCharacterModel(charaUid);

			// 背景をセット
			SetBgModel(groundBlocks, skydome);

			// 戦車（自キャラも）
			SetTankModels(tankModels);
		}

		private System.Collections.IEnumerator SetCameraAnimator(uint resId)
		{
			// Reset first so readiness reads false while a new load is in flight.
			_isFinishedSetCameraOC = false;
			if( resId == 0 ) {
				_isFinishedSetCameraOC = true;
				yield break;
			}
			if (_cameraAnimator == null) { yield break; }
			// リソースを取得、ローディングが終わるまで待つ。複数回いるかはわからないので LoadAssetAsync でコールが被ってもまとめられるようにしている
			AssetBundles.LoadAssetOperation ab = LoadAssetAsync(resId, typeof(AnimatorOverrideController));
			if (ab == null) { yield break; }
			// Suspends until the asset bundle operation reports completion.
			yield return new WaitUntil(ab.IsDone);

			// オーバーライドコントローラーを取得
			AnimatorOverrideController controller = ab.GetAsset<AnimatorOverrideController>();
			if (controller == null) { yield break; }

			// オーバーライドコントローラーに実際のコントローラーを挿入して、オーバーライドコントローラーをセットし直す
			// 本当はひとつのオーバーライドコントローラー成果物から差し替えたかったけど仕方ない
			controller.runtimeAnimatorController = _cameraAnimator.runtimeAnimatorController;
			_cameraAnimator.runtimeAnimatorController = controller;
			_isFinishedSetCameraOC = true;
		}

		private void SetCharacterModel(uint charaUid)
		{
			if (_characterModelLocator == null || charaUid == 0)
			{
				return;
			}

			// Size offsets must be copied before SetCharacter so they apply to the model it loads.
			_character = _characterModelLocator.gameObject.AddOnceComponent<ResultCharacterModelControl>();

			if (_character != null)
			{
				_character.sizeElevatorShoesOffsetSS = _characterElevatorOffset.SS;
				_character.sizeElevatorShoesOffsetS = _characterElevatorOffset.S;
				_character.sizeElevatorShoesOffsetM = _characterElevatorOffset.M;
				_character.sizeElevatorShoesOffsetL = _characterElevatorOffset.L;
				_character.SetCharacter(charaUid);
			}
		}

		private void SetBgModel(Transform[] groundBlocks, Transform skydome)
		{
			if (groundBlocks != null)
			{
				for (int i = 0; i < groundBlocks.Length; ++i)
				{
					var mainBackGround = groundBlocks[i];
					// Blocks beyond the three ground locators, or null entries, are skipped. For
					// example, four blocks place only indices 0 to 2.
					if (mainBackGround == null || i >= _bgGroundModelLocator.Length)
					{
						continue;
					}

					// Passing false keeps local values, and the position is then zeroed so the
					// block sits exactly on its locator.
					mainBackGround.SetParent(_bgGroundModelLocator[i], false);

					// 座標を指定
					mainBackGround.localPosition = Vector3.zero;
				}
			}

			if (skydome != null)
			{
				skydome.SetParent(_bgSkyModelLocator, false);
				skydome.localPosition = Vector3.zero;
			}
		}

		private void SetTankModels(Transform[] models)
		{
			if(models == null)
			{
				return;
			}

			for(int i = 0; i < models.Length; i++)
			{
				var model = models[i];
				// With five locators, a sixth model is ignored. A null model at index 2 hides
				// locator 2, leaving an empty tank slot invisible.
				if( i >= _tankModelLocator.Length )
				{
					continue;
				}
				if (model == null)
				{
					_tankModelLocator[i].gameObject.SetActive(false);
					continue;
				}
				model.SetParent(_tankModelLocator[i], false);
				model.localPosition = Vector3.zero;
			}
		}

		public void RestartCameraAnimator(bool isWin)
		{
			if (_cameraAnimator != null)
			{
				// Restarts the chosen state on layer 0 from normalized time 0, even if it is
				// already playing.
				var clip = isWin ? "win001" : "lose001";
				_cameraAnimator.Play(clip, 0, 0);
			}
		}

		[System.Serializable]
		private struct CharacterElevatorOffset
		{
			public float SS, S, M, L;

			/// <summary>
			/// Every parameter defaults to 0, so the default constructor means no lift for any
			/// size.
			/// </summary>
			public CharacterElevatorOffset(float ss = 0, float s = 0, float m = 0, float l = 0)
			{
				this.SS = ss;
				this.S = s;
				this.M = m;
				this.L = l;
			}
		}

		#endregion
		#region Private Methods

		/// <summary>
		/// Returns the operation unchanged. On a null result it logs the id with its bundle name
		/// from the database, and the caller stops on the null.
		/// </summary>
		private AssetBundles.LoadAssetOperation LoadAssetAsync(uint resId, System.Type type)
		{
			var asset = AssetBundles.AssetBundleManager.LoadAssetAsync(resId, type);
			if (asset == null)
			{
				string assetPath = DB.Instance.ResourceFiles.get_assetBundleName(resId);
				Debug.LogErrorFormat("Failed Load Asset(Id : {0}) => {1}", resId, assetPath);
			}
			return asset;
		}
		#endregion
	}
}
