/*
 * Plays the reveal of one gacha card. Start hides the card image and effect animator and runs
 * GashaDirect. GashaDirect waits for loading, the voice and the character model, then removes the
 * star and rarity effect objects that do not match the card. It then plays the cutscene, shows the
 * image and effects, fires the card's animator trigger and plays the voice after a delay.
 * WaitTouch runs alongside and, on a touch release, jumps every animation to its end and sets
 * skipTouch so the voice delay ends early.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame {
	public class GashaCardControl : CutsceneControl
	{
		public CardImageControl cardImage;
		public CharacterControl cardModel;

		[Space]
		public CompositeAnimatorGroup cardAnimatorGroup;

		[Space]
		public Text cardName;
		[Space]
		public GameObject newObj;
		[Space]
		public GameObject[] star;
		[Space]
		public GameObject cardEffect_N;
		public GameObject cardEffect_G;
		public GameObject cardEffect_R;

		[Space]
		public Animator cardEffectAnimator;

		/// <summary>
		/// Zero means no voice group was loaded, so OnDestroy only stops and unloads when one was.
		/// </summary>
		private int voiceGroup;
		/// <summary>
		/// Written by WaitTouch and read by the voice delay loop in GashaDirect.
		/// </summary>
		private bool skipTouch;

		private void Start()
		{
			Time.timeScale = 1.0f;

			if(cardImage != null) {
				cardImage.gameObject.SetActive(false);
			}
			if(cardEffectAnimator != null) {
				cardEffectAnimator.enabled = false;
			}
			// The card comes from PlayerStatus.current.targetCard, which must be set before this
			// scene loads.
			this.StartCoroutine(GashaDirect(PlayerStatus.current.targetCard));

			HeaderControl.SetEnableOnBack(false);
		}

		private void OnDestroy()
		{
			if(voiceGroup != 0) {
				Sound.SoundManager.StopVoice();
				Sound.SoundManager.Unload(voiceGroup);
			}

			HeaderControl.SetEnableOnBack(true);
		}

		private IEnumerator GashaDirect(Card targetCard)
		{
			while(GameControl.IsLoading()) { yield return null; }

			Debug.LogWarning("GashaCardControl: " + PlayerStatus.current.targetCard, gameObject);
			// 表示カードの設定
			card = PlayerStatus.current.targetCard;

			// 画像と演出エフェクトを非表示（遅延演出の為）
			if(cardImage != null) {
				cardImage.gameObject.SetActive(false);
			}
			if(cardEffectAnimator != null) {
				cardEffectAnimator.enabled = false;
			}
			// NEW!を表示するか
			if(newObj != null) {
				newObj.SetActive(targetCard.isNew);
			}
			// ボイス読み込み
			int voiceId =targetCard.info.GashaVoice;
			if(voiceId != 0) {
				voiceGroup = DBaccessor.DB.Instance.SoundVoice.get_group(voiceId);
				// The voice group finishes loading before the wait for the model begins, so both
				// are ready before the cutscene starts.
				yield return StartCoroutine(Sound.SoundManager.Load(voiceGroup));
			}

			while(!cardModel.IsLoadEnd()) {
				yield return null;
			}
			// 画面外でアニメ再生を止めても続きから再開する様設定
			cardModel.SetUpdateWhenOffscreen(true);
			SetAnimatorCullingModeAlways(cardModel.bodyObject);
			SetAnimatorCullingModeAlways(cardModel.headObject);
			SetAnimatorCullingModeAlways(cardModel.hairObject);

			// 不要エフェクトを破棄
			if(targetCard != null) {
				for(int i = 0; i < star.Length; i++) {
					// A star survives only when its index is below the rarity. For example, rarity
					// 3 keeps star[0] to star[2] and destroys star[3] onward.
					if(star[i] == null || targetCard.info.Rarity > i) {
						continue;
					}
					Destroy(star[i]);
					star[i] = null;
				}

				// Only one effect survives: N for rarity 2, G for rarity 3, and R for rarity 4 or
				// higher.
				if(cardEffect_N != null && targetCard.info.Rarity != 2) {
					Destroy(cardEffect_N);
				}

				if(cardEffect_G != null && targetCard.info.Rarity != 3) {
					Destroy(cardEffect_G);
				}

				if(cardEffect_R != null && targetCard.info.Rarity < 4) {
					Destroy(cardEffect_R);
				}

				cardName.text = targetCard.CardGashaName;
			}

			// Destroy takes effect at the end of the frame, so one frame passes before the
			// cutscene is optimized and played.
			yield return null;

			cutscene.Optimize();
			cutscene.Play();

			// アニメーションセットの再生
			if(cardAnimatorGroup != null) {
				cardAnimatorGroup.FadeIn();
			}

			skipTouch = false;
			// Touch skipping is armed only once the cutscene is playing.
			this.StartCoroutine(WaitTouch());

			// 画像と演出エフェクトを再生
			if(cardImage != null) {
				cardImage.gameObject.SetActive(true);
			}
			if(cardEffectAnimator!= null) {
				cardEffectAnimator.enabled = true;
			}

			// トリガー実行
			if(targetCard != null) {
				cardModel.SetTriggerAll(
					DBaccessor.DB.Instance.CharacterAnimatorTrigger.get_Trigger(targetCard.info.GashaAction)
				);
			}

			// ボイス再生
			if(voiceId != 0) {
				float timeCount = 0;
				// The wait counts elapsed frame time. For example, a GashaVoiceWait of 1.5 plays
				// the voice after about 1.5 seconds, or on the next frame after a skip.
				while(!skipTouch && timeCount < targetCard.info.GashaVoiceWait) {
					yield return null;
					timeCount += Time.deltaTime;
				}

				Sound.SoundManager.PlayVoice(voiceGroup, DBaccessor.DB.Instance.SoundVoice.get_fileName(voiceId));
			}
		}

		private IEnumerator WaitTouch()
		{
			var nowTouch = false;
			var prevTouch = false;
			while(true) {
				prevTouch = nowTouch;
				// A skip fires on release: a touch in the previous frame and none in this one.
				nowTouch = brivovio.TBinput.GetTouchCount() > 0;
				if(prevTouch && !nowTouch) {
					// スキップ！
					SetCharaAnimationSpeed(10000);
					if(cardEffectAnimator != null) {
						cardEffectAnimator.speed = 10000;
					}
					SkipAnimation(cardImage.gameObject);
					cutscene.Skip();
					SkipCompositeAnimator(cardName.gameObject);
					SkipCompositeAnimator(newObj);
					for(int i = 0; i < star.Length; i++) {
						SkipCompositeAnimator(star[i]);
					}
					Sound.SoundManager.StopSEAll();

					skipTouch = true;
					yield return null;
					SetCharaAnimationSpeed(1);
					if(cardEffectAnimator != null) {
						cardEffectAnimator.speed = 1;
					}
					break;
				}
				yield return null;
			}
		}

		private void SetCharaAnimationSpeed(float setSpeed)
		{
			if(cardModel == null) {
				return;
			}

			SetAnimatorSpeed(cardModel.bodyObject, setSpeed);
			SetAnimatorSpeed(cardModel.headObject, setSpeed);
			SetAnimatorSpeed(cardModel.hairObject, setSpeed);
		}

		private void SetAnimatorSpeed(GameObject target, float setSpeed)
		{
			if(target == null) {
				return;
			}

			var animator = target.GetComponent<Animator>();
			if(animator == null) {
				return;
			}
			animator.speed = setSpeed;
		}

		private void SkipAnimation(GameObject target)
		{
			if(target == null) {
				return;
			}
			var anim = target.GetComponent<Animation>();

			if(anim == null) {
				return;
			}

			// Only clips that are playing are moved to their last frame, so clips that have
			// stopped are left alone.
			foreach (AnimationState state in anim) {
			    if (anim.IsPlaying(state.name))
			    {
			        state.time = state.length;
			    }
			}
		}

		private void SkipCompositeAnimator(GameObject target)
		{
			if(target == null) {
				return;
			}
			var anims = target.GetComponentsInChildren<CompositeAnimator>();

			if(anims.IsNullOrEmpty()) {
				return;
			}

			for(int i = 0; i < anims.Length; i++) {
				if(anims[i] == null) {
					return;
				}
				anims[i].Seek = 1f;
			}
		}

		/// <summary>
		/// With AlwaysAnimate the Animator keeps updating even when its renderers are off-screen.
		/// </summary>
		private void SetAnimatorCullingModeAlways(GameObject target)
		{
			var animator = target != null ? target.GetComponent<Animator>() : null;
			if(animator == null) {
				return;
			}
			animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
		}

		/// <summary>
		/// A write-only setter. A null card is ignored, and the model receives the card only when
		/// it has a costume.
		/// </summary>
		private Card card {
			set {
				if(value != null) {
					if(cardImage) { cardImage.card = value; }
					if(cardModel && value.HasCostume) { cardModel.SetCardData(value); }
				}
			}
		}

	}
}
