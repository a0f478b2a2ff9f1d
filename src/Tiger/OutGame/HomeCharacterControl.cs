using UnityEngine;
using RogoDigital;
using RogoDigital.Lipsync;

namespace Tiger.OutGame
{
	/// <summary>
	/// ホームSD(キャラ)の制御処理
	/// </summary>
	public class HomeCharacterControl : RoomCharacterControl
	{
		#region Private Field

		/// <summary>
		/// LipSync Obj
		/// </summary>
		private LipSync lipSync;

		/// <summary>
		/// 本来使用しないAudioSource
		/// </summary>
		private AudioSource dummyAudio;

		#endregion

		/// <summary>
		/// The head object carries LipSync when present; otherwise the root object is used.
		/// </summary>
		protected override void OnLoadEnd()
		{
			// LipSync処理設定
			SetupLipSync(headObject != null ? headObject : gameObject);

			// Animator設定
			InitAnimator();
		}

		/// <summary>
		/// LipSync 初期値設定
		/// </summary>
		/// <param name="target"></param>
		void SetupLipSync(GameObject target)
		{
			if (target == null)
			{
				return;
			}

			lipSync = target.GetComponent<LipSync>();
			EyeController eye = target.GetComponent<EyeController>();

			// LipSync初期化
			if (eye != null)
			{
				// The eye controller is disabled here, so blinking and looking are not driven on
				// home characters.
				eye.enabled = false;
			}

			// lipSync初期設定処理
			if (lipSync != null && lipSync.audioSource != null)
			{
				// AudioSource初期化
				lipSync.audioSource.clip = null;
			}
		}

		/// <summary>
		/// Animator 初期設定処理
		/// </summary>
		void InitAnimator()
		{
			if (lipSync == null || bodyObject == null)
			{
				return;
			}

			Animator animator = bodyObject.GetComponent<Animator>();
			if (animator != null)
			{
				lipSync.gesturesAnimator = animator;
			}
		}

		/// <summary>
		/// LipSync 再生処理
		/// </summary>
		/// <param name="data">LipSync用 音声データ</param>
		public void PlayLipSync(LipSyncData data)
		{
			// HeadObjが有ればLipSyncも上書き
			if (headObject != null && lipSync == null)
			{
				// Resolved again lazily because a head loaded after OnLoadEnd would otherwise have
				// no LipSync.
				lipSync = headObject.GetComponent<LipSync>();
			}

			// LipSyncに対象場合 再生処理
			if (lipSync != null && data != null)
			{
				lipSync.Play(data);
				// Timing mode and loop are set after Play for each playback, so each line plays
				// once under the custom timer.
				lipSync.animationTimingMode = LipSync.AnimationTimingMode.CustomTimer;
				lipSync.loop = false;
			}
		}

		/// <summary>
		/// LipSync 再生中判定
		/// </summary>
		/// <returns>是：再生中、非：停止中 </returns>
		public bool IsPlayLipSync()
		{
			bool result = lipSync != null && lipSync.IsPlaying;
			return result;
		}

		/// <summary>
		/// LipSync 停止処理
		/// </summary>
		public void StopLipSync()
		{
			if (lipSync == null)
			{
				return;
			}

			// Stop(true) is passed the value true; what that flag does is defined by the LipSync
			// component.
			lipSync.Stop(true);
		}
	}
}
