/*
 * Drives the screen for limit-up and rarity-up of a card, which share one layout and branch on
 * Type. SetCard shows the before and after status, the coin cost and up to six material slots, and
 * records whether everything needed is owned. The confirm button shows either a confirmation
 * dialog or an alert, depending on that result. Confirming runs the matching API coroutine.
 * Limit-up ends on the card detail screen, and rarity-up moves to the effect scene with the before
 * and after cards.
 */
using System;
using System.Collections;
using System.Linq;
using Caltenex.WebNetwork;
using Tiger.Common;
using DBaccessor;
using Tiger.OutGame.CardDetail;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame.CardLimitUp
{
    using Message = global::Message.MessageManager;

    /// <summary>カード限界突破、排気再生の画面</summary>
    public class CardLimitUpControl : MonoBehaviour
    {
        public enum Type
        {
            LimitUp,
            RarityUp,
        }

        [SerializeField]
        private CompositeAnimatorGroup _animator;

        [SerializeField]
        private Text _title;

        [SerializeField]
        private CardStatusControl _beforeStatus;

        [SerializeField]
        private CardStatusControl _afterStatus;

        [SerializeField]
        private Text _coinNumber;

        [SerializeField]
        private ItemIconControl[] _materialItem;

        [SerializeField]
        private ButtonAdapter _confirm;

        [SerializeField]
        private DialogControl _confirmDialog;

        [SerializeField]
        private PickupItemControl _confirmItem;

        [SerializeField]
        private NaviDialogControl _naviDialog;

        private Card _before;

        /// <summary>
        /// This holds the combined result of owning all materials, enough coins and the card's
        /// eligibility, as computed by SetCard and read by ShowCinfirm.
        /// </summary>
        private bool _enough;

        private Type _type;

        /// <summary>
        /// One listener is kept per material slot so the next SetCard can remove exactly the
        /// handler it added.
        /// </summary>
        private UnityEngine.Events.UnityAction[] _naviActions = new UnityEngine.Events.UnityAction[6];

        public BoolReactiveProperty isOpen;

        private void Start()
        {
            _confirm.onClick.AddListener(ShowCinfirm);
            _confirmDialog.OnNext(OnConfirm);
        }

        public void SetCard(Card before, Card after, Type type)
        {
            isOpen.Value = true;
            _before = before;
            _type = type;

            _beforeStatus.SetData(_before, type, true);
            _afterStatus.SetData(after, type, false);

            // The flag chooses the limit-up cost data when true and the rarity-up cost data
            // otherwise.
            var cardEvolution = before.CardEvolution(type == Type.LimitUp);

            _coinNumber.text = MessageBuilder.GetPriceMessage(cardEvolution.Coin);

            var enough = true;
            // The loop reads six material entries and six icons, so both must have at least six.
            for (var i = 0; i < 6; i++)
            {
                var material = cardEvolution.MaterialList[i];
                if (_naviActions[i] != null)
                {
                    _materialItem[i].button.onClick.RemoveListener(_naviActions[i]);
                    _naviActions[i] = null;
                }
                if (material.Material > 0)
                {
                    var item = PlayerStatus.current.FindItem(material.Material);
                    // The item's step is set to the required count, so the icon and the
                    // confirmation list show the needed amount. Close resets it to 0.
                    item.step = material.Count;
                    _materialItem[i].item = item;
                    // isLack is true when the owned count covers the requirement. Example: owning
                    // 3 of 5 makes it false, and the navi dialog is then passed a shortfall of 2.
                    var isLack = item.count >= item.step;
                    enough = enough && isLack;
                    _materialItem[i].button.SetDisabledDisplay(isLack);
                    _materialItem[i].baloon.gameObject.SetActive(!isLack);
                    if (!isLack)
                    {
                        // A navi type of 0 means the balloon is hidden again and no navigation
                        // handler is attached.
                        if (DB.Instance.ItemInfo.get_navi_type(material.Material) == 0)
                        {
                            _materialItem[i].baloon.gameObject.SetActive(false);
                        }
                        else
                        {
                            // A listener is added every time SetCard runs for a short slot and is
                            // removed on the next SetCard.
                            _naviActions[i] = () => _naviDialog.Show(material.Material, (uint)(item.step - item.count));
                            _materialItem[i].button.onClick
                                .AddListener(_naviActions[i]);
                        }

                    }
                    if (_materialItem[i].itemNumber != null)
                    {
                        var messageKey = isLack ? 10049u : 10126u;//isLackがtrueの時、アイテム所持数の値の色を白にする
                        _materialItem[i].itemNumber.text = Message.Instance.GetMessage(messageKey, item.count, item.step);
                    }
                    _materialItem[i].gameObject.SetActive(true);
                }
                else
                {
                    _materialItem[i].item = null;
                    _materialItem[i].gameObject.SetActive(false);
                }
            }

            // As in the skill screen, owning exactly the needed coins is enough.
            enough = enough && !(PlayerStatus.current.coin.Value < cardEvolution.Coin);

            switch (type)
            {
                case Type.LimitUp:
                default:
                    _title.text = Message.Instance.GetMessage(10038, before.CardName);
                    _confirm.buttonLabel.text = Message.Instance.GetMessage(10039);
                    _enough = _before.canLimitUp && enough;
                    _confirm.SetDisabledDisplay(_enough);
                    // A card that cannot be upgraded gets a locked button, while a card that can
                    // but lacks materials or coins only gets the disabled display.
                    _confirm.SetLocked(!_before.canLimitUp);
                    StartCoroutine(FeatureTutorialControl.PlayTutorial(602, gameObject));
                    break;
                case Type.RarityUp:
                    _title.text = Message.Instance.GetMessage(10043, before.CardName);
                    _confirm.buttonLabel.text = Message.Instance.GetMessage(10044);
                    _enough = _before.canRarityUp && enough;
                    _confirm.SetDisabledDisplay(_enough);
                    _confirm.SetLocked(!_before.canRarityUp);
                    StartCoroutine(FeatureTutorialControl.PlayTutorial(603, gameObject));
                    break;
            }

            // The confirmation list takes the items of slots that currently hold a material,
            // because empty slots had their item set to null above.
            _confirmItem.itemList = _materialItem
                .Where(a => a.item != null)
                .Select(a => a.item)
                .ToList();
            _confirmItem.coinNumber.text = MessageBuilder.GetPriceMessage(cardEvolution.Coin);
            // The button stays clickable even when _enough is false, so ShowCinfirm can show the
            // alert instead of the dialog.
            _confirm.interactable = true;
        }

        public void Close()
        {
            _animator.FadeOut().onComplete.Subscribe(_ =>
            {
                _materialItem.ForEach(material =>
                {
                    if (material != null && material.item != null)
                        material.item.step = 0;
                });
                gameObject.SetActive(false);
                isOpen.Value = false;
            });
        }

        private void ShowCinfirm()
        {
            switch (_type)
            {
                case Type.LimitUp:
                default:
                    if (_enough)
                    {
                        _confirmDialog.titleText.text = Message.Instance.GetMessage(10102);
                        _confirmDialog.messageText.text = Message.Instance.GetMessage(10103);
                        _confirmDialog.confirmButton.text = Message.Instance.GetMessage(10106);
                        _confirmDialog.Show();
                    }
                    else
                    {
                        HeaderControl.ShowAlertDialog(Message.Instance.GetMessage(10099), Message.Instance.GetMessage(10098), "OK", null);
                    }
                    break;
                case Type.RarityUp:
                    if (_enough)
                    {
                        _confirmDialog.titleText.text = Message.Instance.GetMessage(10104);
                        _confirmDialog.messageText.text = Message.Instance.GetMessage(10105);
                        _confirmDialog.confirmButton.text = Message.Instance.GetMessage(10107);
                        _confirmDialog.Show();
                    }
                    else
                    {
                        HeaderControl.ShowAlertDialog(Message.Instance.GetMessage(10101), Message.Instance.GetMessage(10100), "OK", null);
                    }
                    break;
            }
        }

        private void OnConfirm()
        {
            // Unlike ShowCinfirm, values other than the two named types start nothing here.
            switch (_type)
            {
                case Type.LimitUp:
                    StartCoroutine(CardLimitUp());
                    break;
                case Type.RarityUp:
                    StartCoroutine(CardRarityUp());
                    break;
            }
        }

        /// <summary>カード限界突破</summary>
        /// <returns></returns>
        private IEnumerator CardLimitUp()
        {
            var before = new Card(_before);
            yield return ApiControl.CardLimitUp(_before, res =>
            {
                var after = PlayerStatus.current.FindCard(_before.id);
                // The snapshot and the refreshed card are swapped in the deck before the header
                // state is popped and the panel fades out.
                Deck.ReplaceCard(before, after);

                HeaderControl.PopState();
                _animator.FadeOut().onComplete.Subscribe(_ =>
                {
                    _materialItem.ForEach(material =>
                    {
                        if (material != null && material.item != null)
                            material.item.step = 0;
                    });
                    CardDetailControl.SetCard(before, after, CardDetailControl.Mode.LimitUp);
                    gameObject.SetActive(false);
                    isOpen.Value = false;
                });
            });
        }

        /// <summary>カード排気再生</summary>
        /// <returns></returns>
        private IEnumerator CardRarityUp()
        {
            var before = new Card(_before);
            // The target card is built from nextCardID before the request so its costume types can
            // be compared with the current card.
            var after = new Card(_before.nextCardID);
            // A flag is set only when the costume type changes to a nonzero one. It becomes true
            // when the owned costume list lacks that id or the list is null; otherwise it stays as
            // it was.
            if (before.CostumeHairType != after.CostumeHairType && after.CostumeHairType != 0)
            {
                var item = Data.Instance.network_data.costume_list_hair?
                            .Find(a => a.costume_uid == (long)after.CostumeHairType);
                CardRarityUpEffectControl.IsNewHair = (item == null) ? true : false;
            }
            if (before.CostumeBodyType != after.CostumeBodyType && after.CostumeBodyType != 0)
            {
                var item = Data.Instance.network_data.costume_list_body?
                            .Find(a => a.costume_uid == (long)after.CostumeBodyType);
                CardRarityUpEffectControl.IsNewBody = (item == null) ? true : false;
            }

            yield return ApiControl.CardRarityUp(_before, res =>
            {
                after = PlayerStatus.current.FindCard(_before.id);
                Deck.ReplaceCard(before, after);

                HeaderControl.PopState();
                // The before and after pair is handed over through player status for the effect
                // scene to read.
                PlayerStatus.current.resultCardList = new Card[] { before, after };
                GameControl.GotoScene("CardRarityUpEffect", false, false, false, HeaderControl.StaminaType.Stamina, 1, 0, true, 15f, 100f, null);
            });
        }
    }
}
