/*
 * A material-selection screen that raises one card's luck and its extra-attack (skill) level,
 * built on the generic table of card icons. SetCard filters the player's cards down to usable
 * materials, clears any selection and fills the before and after labels. On each tap, Select works
 * out the pending gains, the coin cost and whether the confirm button is enabled, and SetIconReset
 * then refreshes each unselected icon. The confirm button opens a dialog through ShowCinfirm.
 * OnConfirm runs CardLevelUp, which sends the card and the selected materials to the API, replaces
 * the card in the deck and opens the detail view in a mode chosen by which value changed.
 */
using System.Collections;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Message;
using DBaccessor;

using Tiger.OutGame.CardDetail;
using Tiger.Common;

namespace Tiger.OutGame.CardLuckUp
{
	public class CardLuckUpControl : GenericTableControl<CardIconControl, Card>
    {
        #region シリアライズフィールド
        [SerializeField]
        CompositeAnimatorGroup _animator;

        [SerializeField]
        Text _title = null;

		[Header("LevelUpTarget")]
		[SerializeField]
        Text _beforeExtraAttackLevel = null;

        [SerializeField]
        Text _beforeLuckLevel = null;
 
        [SerializeField]
        Text _afterExtraAttackLevel = null;

        [SerializeField]
        Text _afterLuckLevel = null;

        [SerializeField]
        Image _arrowExtraAttack = null;

        [SerializeField]
        Text _extraAttack = null;

        [Header("CostSet")]
        [SerializeField]
        Text _coinNumber = null;

        [Header("OKbtn")]
        [SerializeField]
        ButtonAdapter _confirm = null;

        [SerializeField]
        DialogControl _confirmDialog = null;

        [SerializeField]
        Text _confirmCoin = null;

		[SerializeField]
        Text _confirmAlert = null;
        #endregion

        #region メンバ変数
        /// <summary>
        /// 強化対象のカード
        /// </summary>
        private Card _card = null;
        /// <summary>
        /// The skill shown as extra attack. A skillId of 0 means there is none, and those labels
        /// are then left blank or hidden.
        /// </summary>
        private Card.Skill _skill = null;

        /// <summary>
        /// 上昇させる武器レベル
        /// </summary>
        private int _extraAttackLevel;

        /// <summary>
        /// 上昇させる幸運値
        /// </summary>
        private int _luckLevel;

        /// <summary>
        /// Set to true at the start of SetCard. Set to false only after the fade-out finishes,
        /// either in Close or after a successful level-up.
        /// </summary>
        public BoolReactiveProperty isOpen;
        #endregion

        void Start()
        {
            _confirm.onClick.AddListener(ShowCinfirm);
            _confirmDialog.OnNext(OnConfirm);

            onSelect.AddListener(Select);
            onIconReset.AddListener(SetIconReset);
        }

        /// <summary>
        /// カードをセットする
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public IEnumerator SetCard(Card card, Card.Skill skill)
        {
            isOpen.Value = true;
            StartCoroutine(FeatureTutorialControl.PlayTutorial(604, gameObject));

            // カード情報を受け取る
            _card = card;
            _skill = skill;
            Deck.CommitAll();

            // Every owned card that can raise either value of the target card becomes a material
            // candidate.
            dataList = PlayerStatus.current.cardList.FindAll(a => _card.CanExtraAttackUp(a) || _card.CanLuckUp(a));

            // 一度全て選択を解除
            dataList.ForEach(material =>
            {
                // The flag lives on the card objects held in PlayerStatus, so it is cleared here
                // to stop an earlier opening's selection from carrying over.
                material.isSelected = false;
            });
            // 選択中の素材をクリア
            selectedList.Clear();

            // 強化で上昇する値を初期化
            _extraAttackLevel = 0;
            _luckLevel = 0;

            // 消費コインの初期化
            _coinNumber.text = MessageBuilder.GetPriceMessage(0);

            // 決定ボタンを無効にする
            _confirm.interactable = false;

            // 覚醒補正上昇ラベルをとスキルがない場合非表示
            if (_skill.skillId != 0)
            {
                // Before and after show the same value until a material is selected.
                _beforeExtraAttackLevel.text = MessageBuilder.GetMessage(8236, 8237, _skill.skillLevel, _skill.skillLevelMax); // [00]/[00]_100
                _afterExtraAttackLevel.text = MessageBuilder.GetMessage(8236, 8237, _skill.skillLevel, _skill.skillLevelMax); // [00]/[00]_100
            }
            else
            {
                _beforeExtraAttackLevel.text = string.Empty;
                _afterExtraAttackLevel.text = string.Empty;
                _arrowExtraAttack.gameObject.SetActive(false);
                _extraAttack.gameObject.SetActive(false);
            }

            _beforeLuckLevel.text = MessageBuilder.GetMessage(8242, 8243, _card.luck, _card.LuckMax); // [00]/[00]
            _afterLuckLevel.text = MessageBuilder.GetMessage(8242, 8243, _card.luck, _card.LuckMax); // [00]/[00]

            _animator.FadeIn(false);

            yield return SetScroll();
        }

        /// <summary>
        /// 素材を選択する
        /// </summary>
        /// <param name="card"></param>
        private void Select(CardIconControl icon)
        {
            // A card whose canSale is false can be neither selected nor deselected.
            if (!icon.card.canSale) return;

			// Since && binds tighter than ||, a tap is accepted in three cases: it deselects a
			// card, the card can raise extra attack with room for one more level, or it can raise
			// luck with room for one more point. For example, with skill level 3 of 5 and 1
			// pending, 3+1+1=5 is accepted; with 2 pending, 6 exceeds 5 and is rejected unless
			// luck has room.
			if (selectedList.Contains(icon.card) || (_skill.skillLevel + _extraAttackLevel + 1) <= _skill.skillLevelMax && _card.CanExtraAttackUp(icon.card) ||
				(_card.luck + _luckLevel + 1) <= _card.LuckMax && _card.CanLuckUp(icon.card))
			{
                SelectIcon(icon);

                // Each qualifying material adds one level, capped at the room left. For example,
                // level 3 of 5 with three materials gives min(2, 3) = 2.
                _extraAttackLevel = Mathf.Min(_skill.skillLevelMax - _skill.skillLevel, selectedList.Sum(a => _card.CanExtraAttackUp(a) ? 1 : 0));
                // Each qualifying material adds its own luck value, capped at the room left. For
                // example, luck 10 of 20 with materials of luck 4 and 8 gives min(10, 12) = 10, so
                // a material can be accepted and then partly clipped.
                _luckLevel = Mathf.Min(_card.LuckMax - _card.luck, selectedList.Sum(a => _card.CanLuckUp(a) ? a.luck : 0));

                // アイコンの状態をリセットする
                iconList.ForEach(a => SetIconReset(a));

                // 消費コインの算出
                var needCoin = selectedList.Sum(a => a.info.luckEnhancePrice);
                // The cost is the sum of each selected material's luckEnhancePrice, whatever each
                // one actually adds. The confirm button needs at least one selection and enough
                // coins.
                _coinNumber.text = MessageBuilder.GetPriceMessage(needCoin);

                // 決定ボタンの有効判定
                _confirm.interactable = selectedList.Count > 0 && needCoin <= PlayerStatus.current.coin.Value;
                // The after label for extra attack changes only when the card has a skill.
                if (_skill.skillId != 0)
                {
                    _afterExtraAttackLevel.text = MessageBuilder.GetMessage(8236, 8237, _skill.skillLevel + _extraAttackLevel, _skill.skillLevelMax); // [00]/[00]
                }
                _afterLuckLevel.text = MessageBuilder.GetMessage(8242, 8243, _card.luck + _luckLevel, _card.LuckMax); // [00]/[00]
            }

            // The count text is refreshed even when a tap is rejected.
            SizeText = SizeTextFormat;
        }

        /// <summary>
        /// アイコンの状態をリセットする
        /// </summary>
        /// <param name="icon"></param>
        public void SetIconReset(CardIconControl icon)
        {
			// Runs for every icon after each accepted selection and is also registered on
			// onIconReset. Empty icons and selected cards are left untouched.
			Card card = icon.card;
			if (card == null) return;

			if (selectedList.Contains(card)) return;

            // Lock, deck use and favourite are checked in that order and the first match wins. For
            // example, a locked favourite card shows the lock text.
            if (card.isLock)
            {
                icon.OverlayText = MessageManager.Instance.GetMessage(15087); // ロック中
                OvarlayDisable(icon);
                return;
            }

            if (card.isUnit)
            {
                icon.OverlayText = MessageManager.Instance.GetMessage(15088); // E.M.P.デッキ
                OvarlayDisable(icon);
                return;
            }

            if (card.isFavorite)
            {
                icon.OverlayText = MessageManager.Instance.GetMessage(15089); // おきにいり
                OvarlayDisable(icon);
                return;
            }

            // The pending gains are passed as a second argument, so these checks see what is
            // already selected. The overlay image is shown only when the card can raise neither
            // value.
            bool isExtraAttackUp = _card.CanExtraAttackUp(card, _extraAttackLevel);
            if (icon.extraUpIcon) icon.extraUpIcon.gameObject.SetActive(isExtraAttackUp);
            bool isLuckUp = _card.CanLuckUp(card, _luckLevel);
            if (icon.luckUpIcon) icon.luckUpIcon.gameObject.SetActive(isLuckUp);
            if (icon.m_overlayImage) icon.m_overlayImage.gameObject.SetActive(!isExtraAttackUp && !isLuckUp);
        }

        /// <summary>
        /// Hides both gain icons and leaves m_overlayImage as it was, so the caller's overlay text
        /// is the only marker.
        /// </summary>
        private void OvarlayDisable(CardIconControl icon)
        {
            if (icon.extraUpIcon) icon.extraUpIcon.gameObject.SetActive(false);
            if (icon.luckUpIcon) icon.luckUpIcon.gameObject.SetActive(false);
        }

        /// <summary>
        /// ホームを閉じる
        /// </summary>
        public void Close()
        {
            // Deactivating the object and clearing isOpen wait until the fade-out completes.
            _animator.FadeOut().onComplete.Subscribe(_ =>
            {
                gameObject.SetActive(false);
                isOpen.Value = false;
            });
        }

        protected override string SizeTextFormat
        {
            get
            {
                // The first argument is the number of selected cards and the second is the
                // candidate count. For example, 2 of 15 fills {0}=2 and {1}=15.
                return MessageManager.Instance.GetMessage(13055, selectedList.Count, dataList.Count); // EP装備 {0}/{1}枚
            }
        }

        /// <summary>
        /// 確認ダイアログを表示する。
        /// </summary>
        private void ShowCinfirm()
        {
            var selectedCardList = selectedList;
            // Nothing opens when no material is selected.
            if (selectedCardList.Count > 0)
            {
                int needCoin = selectedCardList.Sum(a => a.info.luckEnhancePrice);
                _confirmCoin.text = MessageBuilder.GetPriceMessage(needCoin);

                // The title is replaced only when no extra-attack gain is pending; otherwise the
                // dialog keeps the title it already has.
                if (_extraAttackLevel == 0)
                {
                    _confirmDialog.titleText.text = MessageManager.Instance.GetMessage(13091); // カードを強化しますか？
                }

                // DR素材を使用した場合は注意文を表示
                _confirmAlert.gameObject.SetActive(selectedCardList.Any(a => a.skill_level[0] > 1));

                // The alert set just above shows when any material's first skill_level is above 1.
                _confirmDialog.Show();
            }
        }

        /// <summary>
        /// カード強化。
        /// </summary>
        private void OnConfirm()
        {
            StartCoroutine(CardLevelUp());
        }

        /// <summary>
        /// カードレベルアップ処理。
        /// </summary>
        private IEnumerator CardLevelUp()
        {
            // A copy is taken before the call so the old values survive. The updated card is then
            // looked up by id inside the response callback.
            Card before = new Card(_card);

            // API通信
            yield return ApiControl.CardLuckUp
            (
                _card,
                selectedList.ToArray(),
                res =>
                {
                    Card after = PlayerStatus.current.FindCard(_card.id);
                    Deck.ReplaceCard(before, after);

                    // 前の画面へ
                    HeaderControl.PopState();
                    _animator.FadeOut().onComplete.Subscribe(_ =>
                    {
						// The mode starts as ExtraLuck, for when both values changed. It becomes
						// ExtraAttack if luck is unchanged and LuckUp if skill[0]'s level is
						// unchanged. If neither changed, LuckUp results, because the later check
						// wins.
						var extraMode = CardDetailControl.Mode.ExtraLuck;
						if (before.luck == after.luck)
						{
							extraMode = CardDetailControl.Mode.ExtraAttack;
						}
						if (before.skill[0].skillLevel == after.skill[0].skillLevel)
						{
							extraMode = CardDetailControl.Mode.LuckUp;
						}

						CardDetailControl.SetCard(before, after, extraMode);

                        // プレハブを閉じる
                        gameObject.SetActive(false);
                        isOpen.Value = false;
                    });
                }
            );
        }
    }
}
