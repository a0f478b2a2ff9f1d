/*
 * Controls the card image and character model half of the card detail screen. Start wires the
 * display toggle and the evolution toggle, and SetCard loads a card into both views. PlayAnimation
 * plays the sound and effect for a CardDetailControl.Mode, and SetEnable locks the buttons while
 * that runs. Which view is visible is kept in a static flag, so the choice carries over to the
 * next instance.
 */
using Message;
using System.Collections;
using Tiger.OutGame;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DBaccessor;
using Sound;

namespace Tiger.OutGame.CardDetail
{
	/// <summary>
	/// カード画像、全身絵等のUI部分。
	/// </summary>
	public class CardUI : MonoBehaviour
	{
		/// <summary>
		/// 表示ボタン。
		/// </summary>
		public ButtonAdapter displayButton;
		/// <summary>
		/// 進化ボタン。
		/// </summary>
		public ButtonAdapter evolutionButton;
		/// <summary>
		/// カード画像制御。
		/// </summary>
		public CardImageControl cardImage;
		/// <summary>
		/// 全身絵制御。
		/// </summary>
		public TouchActionCharacterControl charaModel;

		/// <summary>
		/// 画像切り替え。
		/// </summary>
		private static bool isImage = true;

		[Space]
		/// <summary>
		/// カード画像アニメーター。
		/// </summary>
		public CompositeAnimatorGroup cardImageAnimator;
		/// <summary>
		/// レベルアップアニメーター。
		/// </summary>
		[SerializeField]
		CompositeAnimatorGroup levelUpNormalAnimator;
		/// <summary>
		/// レベルアップアニメーター。
		/// </summary>
		[SerializeField]
		CompositeAnimatorGroup levelUpRareAnimator;
		/// <summary>
		/// レベルアップアニメーター。
		/// </summary>
		[SerializeField]
		CompositeAnimatorGroup levelUpSuperRareAnimator;
		/// <summary>
		/// 追加攻撃アニメーター。
		/// </summary>
		[SerializeField]
		CompositeAnimatorGroup extraAttackAnimator;
		/// <summary>
		/// スキルアップアニメーター。
		/// </summary>
		[SerializeField]
		CompositeAnimatorGroup skillUpAnimator;
		/// <summary>
		/// 運アップアニメーター。
		/// </summary>
		[SerializeField]
		CompositeAnimatorGroup luckUpAnimator;
		/// <summary>
		/// 限界突破アニメーター。
		/// </summary>
		[SerializeField]
		CompositeAnimatorGroup limitUpAnimator;
		/// <summary>
		/// カードフラッシュオブジェ。
		/// </summary>
		[SerializeField]
		GameObject _cardFlashObj;
		/// <summary>
		/// カードフラッシュアニメーター。
		/// </summary>
		[SerializeField]
		CompositeAnimator _cardFlash;

		/// <summary>
		/// カード情報。
		/// </summary>
		Card _card;

		/// <summary>
		/// 開始。
		/// </summary>
		void Start()
		{
			displayButton.onClick.AddListener(OnDisplayButton);
			evolutionButton.onClick.AddListener(OnEvolutionButton);

			// 進化表記。
			var evolutionMid = cardImage.PrevEvolution ? 10035u : 10034u;
			// The label follows PrevEvolution: message 10035 when the previous evolution is shown,
			// 10034 otherwise.
			evolutionButton.text = (
				MessageManager.Instance.GetMessage(evolutionMid)
				);

			// 初期表示を制御。
			if (isImage)
			{
				charaModel.gameObject.SetActive(false);
				cardImage.gameObject.SetActive(true);
				// In image mode the card image fades in; in model mode the image is hidden and no
				// fade is started.
				cardImageAnimator.FadeIn(false);
				displayButton.text = MessageManager.Instance.GetMessage(10096);
			}
			else
			{
				charaModel.gameObject.SetActive(true);
				cardImage.gameObject.SetActive(false);
				displayButton.text = MessageManager.Instance.GetMessage(10095);
			}
		}

		/// <summary>
		/// カード変動時アニメーション再生。
		/// </summary>
		/// <param name="mode">モード。</param>
		public IEnumerator PlayAnimation(CardDetailControl.Mode mode)
		{
			// 終了してたら非アクティブにする。
			levelUpNormalAnimator.gameObject.SetActive(false);
			levelUpRareAnimator.gameObject.SetActive(false);
			levelUpSuperRareAnimator.gameObject.SetActive(false);
			extraAttackAnimator.gameObject.SetActive(false);
			skillUpAnimator.gameObject.SetActive(false);
			luckUpAnimator.gameObject.SetActive(false);
			limitUpAnimator.gameObject.SetActive(false);

			// カード画像は消しとく。
			if (!isImage)
			{
				// In model mode the card image is hidden and its animator rewound, so it is not
				// left part-way when the view switches back.
				cardImage.gameObject.SetActive(false);
				cardImageAnimator.Rewind(true);
			}


			// The flash object is shown only in image mode, but the flash animation is replayed in
			// both modes.
			_cardFlashObj.SetActive(isImage);
			_cardFlash.Replay();

			// Each case plays a sound and then waits until its effect's onComplete fires. Detail
			// and CardCheck have no case, so for them the coroutine ends after the flash and the
			// caller re-enables input at once.
			switch (mode)
			{
				// 通常アップ。
				case CardDetailControl.Mode.LevelUpNormal:
					SoundManager.PlaySE(SOUNDSE.Defs.SE_1066);
					yield return levelUpNormalAnimator.FadeIn(true).onComplete.ToYieldInstruction();
					break;
				// おしいでアップ。
				case CardDetailControl.Mode.LevelUpRare:
					SoundManager.PlaySE(SOUNDSE.Defs.SE_1067);
					yield return levelUpRareAnimator.FadeIn(true).onComplete.ToYieldInstruction();
					break;
				// ミラクル。
				case CardDetailControl.Mode.LevelUpSuperRare:
					SoundManager.PlaySE(SOUNDSE.Defs.SE_1067);
					yield return levelUpSuperRareAnimator.FadeIn(true).onComplete.ToYieldInstruction();
					break;
				// 追加攻撃。
				case CardDetailControl.Mode.ExtraAttack:
					SoundManager.PlaySE(SOUNDSE.Defs.SE_1071);
					yield return extraAttackAnimator.FadeIn(true).onComplete.ToYieldInstruction();
					break;

				// 運アップ。
				case CardDetailControl.Mode.LuckUp:
					SoundManager.PlaySE(SOUNDSE.Defs.SE_1072);
					yield return luckUpAnimator.FadeIn(true).onComplete.ToYieldInstruction();
					break;

				// 追加運。
				case CardDetailControl.Mode.ExtraLuck:
					SoundManager.PlaySE(SOUNDSE.Defs.SE_1072);
					// The extra attack effect plays alongside the luck effect, but only the luck
					// effect's completion is awaited.
					extraAttackAnimator.FadeIn(true);
					yield return luckUpAnimator.FadeIn(true).onComplete.ToYieldInstruction();
					break;

				// スキルアップ。
				case CardDetailControl.Mode.SkillUp:
					SoundManager.PlaySE(SOUNDSE.Defs.SE_1070);
					yield return skillUpAnimator.FadeIn(true).onComplete.ToYieldInstruction();
					break;

				// 追加スキル。
				case CardDetailControl.Mode.SkillUpRare:
					SoundManager.PlaySE(SOUNDSE.Defs.SE_1070);
					// Likewise, the rare level-up effect plays with the skill effect, and only the
					// skill effect is awaited.
					levelUpRareAnimator.FadeIn(true);
					yield return skillUpAnimator.FadeIn(true).onComplete.ToYieldInstruction();
					break;
				// 限界突破。
				case CardDetailControl.Mode.LimitUp:
					SoundManager.PlaySE(SOUNDSE.Defs.SE_1069);
					yield return limitUpAnimator.FadeIn(true).onComplete.ToYieldInstruction();
					break;
				// レアリティアップ
				case CardDetailControl.Mode.RarityUp:
					SoundManager.PlaySE(SOUNDSE.Defs.SE_1067);
					// Rarity up reuses the rare level-up effect and its sound.
					yield return levelUpRareAnimator.FadeIn(true).onComplete.ToYieldInstruction();
					break;
			}
		}

		/// <summary>
		/// 表示ボタン。
		/// </summary>
		void OnDisplayButton()
		{
			// Flipping the static flag also sets the starting view for the next CardUI, since
			// Start reads it.
			isImage = !isImage;
			if (isImage)
			{
				//キャラから画像に切り替え。
				charaModel.gameObject.SetActive(false);
				cardImage.gameObject.SetActive(true);
				cardImageAnimator.FadeIn(false);
				displayButton.text = MessageManager.Instance.GetMessage(10096);
			}
			else
			{
				// 画像からキャラに切り替え。
				cardImageAnimator.FadeOut().onComplete.Subscribe(_ =>
				{
					// These run only after the fade-out completes, so the old label stays during
					// the fade, while switching back to the image takes effect at once.
					charaModel.gameObject.SetActive(true);
					cardImage.gameObject.SetActive(false);
					displayButton.text = MessageManager.Instance.GetMessage(10095);
				});
			}
		}
		void OnEvolutionButton()
		{
			cardImage.PrevEvolution = !cardImage.PrevEvolution;

			// 表示。
			var evolutionMid = cardImage.PrevEvolution ? 10035u : 10034u;
			evolutionButton.text = (
				MessageManager.Instance.GetMessage(evolutionMid)
				);

			// The model reloads for prevCardID when PrevEvolution is on, otherwise for the card's
			// own ID; _card must already be set by SetCard.
			charaModel.SetCardData(cardImage.PrevEvolution ? _card.prevCardID : _card.card_id, null);
		}

		/// <summary>
		/// カード情報を設定。
		/// </summary>
		/// <param name="card">カード情報。</param>
		public void SetCard(Card card)
		{
			_card = card;
			cardImage.card = card;
			if (card != null)
            {
				// With a costume, the model is loaded for the current evolution choice and the
				// image follows the saved view.
				if (card.HasCostume)
				{
					charaModel.SetCardData(cardImage.PrevEvolution ? _card.prevCardID : _card.card_id, null);
					cardImage.gameObject.SetActive(isImage);
				}
				else
				{
					// Without a costume there is no model view, so the flag is forced back to
					// image and the display button is hidden. Because the flag is static, this
					// also resets the view for later screens.
					isImage = true;
					charaModel.gameObject.SetActive(false);
					cardImage.gameObject.SetActive(true);
					displayButton.gameObject.SetActive(false);
				}
			}
			// The evolution button appears only for a non-null card with a nonzero prevCardID; for
			// example, prevCardID 0 hides it.
			evolutionButton.gameObject.SetActive(card != null && !(card.prevCardID == 0));
		}

		/// <summary>
		/// アクティブを設定。
		/// </summary>
		/// <param name="enable"></param>
		public void SetEnable(bool enable)
		{
			// Called by CardDetailControl.ParamAnimation to lock both buttons while an effect
			// plays.
			displayButton.interactable = enable;
			evolutionButton.interactable = enable;
		}

		/// <summary>
		/// 吹き出しテキストを設定。
		/// </summary>
		/// <param name="text">テキスト。</param>
		public void SetCharaDialog(Text text)
		{
			charaModel.actionText = text;
		}
	}
}
