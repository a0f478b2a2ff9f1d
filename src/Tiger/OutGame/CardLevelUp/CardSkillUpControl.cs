/*
 * Runs the panel that raises a card skill's level by spending items and coins. Initialize binds a
 * card and skill, fills both sides of the panel and sets up each item icon's step-up control. Each
 * change to item counts or to the guaranteed-success toggle recomputes success probability and
 * price through OnValueChanged. These values are pushed into reactive properties that feed back
 * into the step-up limits. The confirm button opens a dialog whose confirmation sends the API
 * request, then SkillUp fades out and hands the before and after cards to the card detail screen.
 */
using System.Collections;
using System.Linq;
using Tiger.Common;
using DBaccessor;
using Tiger.OutGame.CardDetail;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame.CardLevelUp
{
    using Message = global::Message.MessageManager;

    /// <summary>カードスキルのレベルアップ</summary>
    public class CardSkillUpControl : MonoBehaviour
    {
        [SerializeField]
        private CompositeAnimatorGroup _animator;

        [Header("Right"), SerializeField]
        private ItemIconControl _absolutelyItem;

        [SerializeField]
        private ButtonAdapter _absolutelyButton;

        [SerializeField]
        private Toggle _absolutelyToggle;

        [SerializeField]
        private ItemGroupControl _itemGroup;

        [Header("Left"), SerializeField]
        private Image _skillIcon;

        [SerializeField]
        private Text _skillLevelBefore;

        [SerializeField]
        private Text _skillLevelAfter;

        [SerializeField]
        private Text _probabilityNumber;

        [SerializeField]
        private CompositeAnimator _probabilityAnimator;

        [SerializeField]
        private Text _coinNumber;

        [SerializeField]
        private ButtonAdapter _button;

        [Header("Dialog"), SerializeField]
        private DialogControl _confirmDialog;

        [SerializeField]
        private Text _confirmCoin;

        /// <summary>
        /// The card and skill are set by Initialize, and every later handler reads them, so
        /// Initialize must run before any item selection or confirmation.
        /// </summary>
        private Card _card;
        private Card.Skill _skill;

        /// <summary>
        /// These reactive copies of the toggle state, price and probability feed the step-up
        /// commands built in Initialize, so writing them re-evaluates whether each icon may step
        /// up.
        /// </summary>
        private BoolReactiveProperty _absolutely = new BoolReactiveProperty();
        private IntReactiveProperty _price = new IntReactiveProperty();
        private FloatReactiveProperty _probability = new FloatReactiveProperty();
        private bool _isOpen;

        private void Start()
        {
            // The button starts disabled and is enabled only by OnValueChanged once something is
            // selected and the price is affordable.
            _button.onClick.AddListener(OnShowConfirm);
            _button.interactable = false;
            _absolutelyToggle.onValueChanged.AddListener(OnSelectAbsolutely);
            _confirmDialog.OnNext(OnSkillUpConfirm);
        }

        /// <summary>カードとスキルを指定して表示する</summary>
        /// <param name="card">カード</param>
        /// <param name="skill">スキル</param>
        public void Initialize(Card card, Card.Skill skill)
        {
            _card = card;
            _skill = skill;
            _isOpen = true;

            StartCoroutine(FeatureTutorialControl.PlayTutorial(605, gameObject));

            if (_absolutelyItem != null)
            {
                // The guaranteed-success item's button is enabled only when the player holds at
                // least one.
                var absolutelyItem = PlayerStatus.current.FindItem(110000);
                _absolutelyItem.item = absolutelyItem;
                if (_absolutelyButton != null)
                    _absolutelyButton.interactable = absolutelyItem.count > 0;
            }

            if (_skillIcon != null) ImageCache.SubscribeToImage(_skillIcon, skill.largeIcon);
            if (_skillLevelBefore != null) _skillLevelBefore.text = Message.Instance.GetMessage(8236, skill.skillLevel);
            if (_skillLevelAfter != null) _skillLevelAfter.text = MessageBuilder.GetMessage(8236, 8237, skill.skillLevel + 1, skill.skillLevelMax);

            if (_itemGroup != null)
            {
                var ATTRIBUTETYPE = DB.Instance.AttributeType[card.AttributeTypeId];
                _itemGroup.SetData(new Attribute(ATTRIBUTETYPE));
                _itemGroup.item.ForEach(icon =>
                {
                    // An icon can step up only while its step is below the owned count,
                    // probability is under 100 and the guaranteed toggle is off. The price stream
                    // adds no condition and only triggers a re-check. The command starts enabled,
                    // and OnValueChanged runs on each change.
                    icon.SetStepMax(icon.step
                        .CombineLatest(_price, (x, y) => icon.item == null ? false : x < icon.item.count)
                        .CombineLatest(_probability, (x, y) => x && y < 100f)
                        .CombineLatest(_absolutely, (x, y) => x && !y)
                        .ToReactiveCommand(true), OnValueChanged);
                });
            }

            _animator.FadeIn();
            // Clear runs after the fade starts, so every opening begins with zero steps, toggle
            // off, and price and probability at zero.
            Clear();
        }

        /// <summary>表示中か</summary>
        public bool IsOpen { get { return _isOpen; } }

        /// <summary>画面を閉じる</summary>
        public void Close()
        {
            // IsOpen stays true until the fade-out finishes, and the reset and deactivation happen
            // only then.
            _animator.FadeOut().onComplete.Subscribe(_ =>
            {
                Clear();
                gameObject.SetActive(false);
                _isOpen = false;
            });
        }

        /// <summary>アイテムの合成リストを得る</summary>
        /// <returns>合成リスト</returns>
        private Item[] GetSelectedItems()
        {
            // Only slots with a positive step count toward probability and price, and the
            // guaranteed-success item is appended when its step is set.
            var items = _itemGroup.item
                .Select(icon => icon.item)
                .Where(item => item.step > 0)
                .ToList();

            if (_absolutelyItem.item.step > 0) items.Add(_absolutelyItem.item);

            return items.ToArray();
        }

        /// <summary>アイテム個数変更時の処理</summary>
        /// <param name="item"></param>
        private void OnValueChanged(ItemStepControl item)
        {
            var items = GetSelectedItems();

            // 成功確率
            var rarityValue = _skill.skillLevel - 1 < 4 ? DB.Instance.CardRarityDef.get_skillUp(_card.Rarity, _skill.skillLevel - 1) : 0f;
            var probability = items.Sum(a => a.value * a.step) * rarityValue / 100f;

            // 必要コイン
            var price = items.Sum(a => a.price * a.step);

            // An equal price and coin balance is allowed, and an empty selection keeps the button
            // disabled.
            _button.interactable = items.Length > 0 && !(price > PlayerStatus.current.coin.Value);

            SetProbability(probability);
            SetPrice(price);
        }

        /// <summary>絶対成功下駄が変更された時</summary>
        /// <param name="value"></param>
        private void OnSelectAbsolutely(bool value)
        {
            // Turning the toggle either way discards every regular item step, so the guaranteed
            // item and regular items are never combined.
            _itemGroup.item.ForEach(item => item.Step = 0);
            _absolutelyItem.item.step = value ? 1 : 0;
            _absolutely.Value = value;

            OnValueChanged(null);
        }

        private void SetPrice(int price)
        {
            _coinNumber.text = MessageBuilder.GetPriceMessage(price);
            _price.Value = price;
        }

        private void SetProbability(float probability)
        {
            _probabilityAnimator.Play();

            // The value is clamped to 0–100 and shown as an integer part plus two truncated
            // decimals. For example, 12.5 gives 12 and 50, and a fraction part of 5 pads to "05".
            probability = Mathf.Clamp(probability, 0f, 100f);
            int fPart = (int)probability;
            int bPart = (int)((probability - fPart) * 100);
            _probabilityNumber.text = Message.Instance.GetMessage(12420, fPart, bPart.ToString("D2"));
            _probability.Value = probability;
        }

        /// <summary>アイテム個数をクリア</summary>
        private void Clear()
        {
            _itemGroup.item.ForEach(item => item.Step = 0);
            _absolutelyButton.isSelected.Value = false;
            // If the toggle was on, setting isOn raises onValueChanged, so OnSelectAbsolutely runs
            // as part of the reset.
            _absolutelyToggle.isOn = false;
            SetPrice(0);
            SetProbability(0f);
        }

        /// <summary>強化練習確認波用のコールバック</summary>
        private void OnShowConfirm()
        {
            // The price is recomputed from the current selection, and with nothing selected no
            // dialog appears.
            var items = GetSelectedItems();
            if (items.Length > 0)
            {
                int price = items.Sum(a => a.price * a.step);
                _confirmCoin.text = MessageBuilder.GetPriceMessage(price);
                _confirmDialog.Show();
            }
        }

        /// <summary>確認画面で確認 API通信する</summary>
        private void OnSkillUpConfirm()
        {
            var items = GetSelectedItems();
            // The copy keeps the pre-upgrade state, while the upgraded card is looked up by id
            // from player status after the response.
            var before = new Card(_card);
            StartCoroutine(ApiControl.CardSkillUp(_card, _skill, items, res =>
            {
                var after = PlayerStatus.current.FindCard(_card.id);
                StartCoroutine(SkillUp(before, after, items, res.response.insert.result_code));
            }));
        }

        private IEnumerator SkillUp(Card before, Card after, Item[] items, int result_code)
        {
            // Cleanup waits for the fade-out to finish. A result code of 0 opens no detail screen,
            // 1 uses SkillUp mode and anything above 1 uses SkillUpRare.
            yield return _animator.FadeOut().onComplete.ToYieldInstruction();

            // カードスキルアップ時はカード詳細画面で
            HeaderControl.PopState();
            Clear();
            if (result_code > 0)
                CardDetailControl.SetCard(before, after, result_code > 1 ? CardDetailControl.Mode.SkillUpRare : CardDetailControl.Mode.SkillUp);
            gameObject.SetActive(false);
            _isOpen = false;
        }
    }
}
