/*
 * Runs the card level-up screen. One Attribute row per attribute type lists three owned materials,
 * and the player steps item counts. Each change previews the resulting level, experience and coin
 * cost on a separate Card built from the current one. The confirm button opens a dialog whose OK
 * sends the level-up request; the result replaces the card in decks, picks a detail-screen mode
 * and closes this screen. Reactive level and price values feed each item's step-up command, so
 * stepping up stops at the owned count or once the preview reaches the level cap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using UniRx;
using Caltenex.WebNetwork;

using Tiger.Common;
using Tiger.OutGame.CardDetail;
using DBAccessor = DBaccessor.DB;

namespace Tiger.OutGame.CardLevelUp {
/// <summary>
/// One attribute type's row. It collects three items by id from the player's inventory: the
/// level-up ids when levelup is true, and the skill-up ids otherwise.
/// </summary>
public class Attribute : SortHandler<Attribute>
{
    public DBaccessor.ATTRIBUTETYPE _data;
    public bool _magnification;
    public List<Item> _items = new List<Item>();
    public Attribute (DBaccessor.ATTRIBUTETYPE data, bool levelup = false, Card card = null)
    {
        _data = data;
        for (int i = 0; i < 3; i++)
        {
            uint itemID = levelup ? data.levelupItem[i] : data.skillupItem[i];
            // FindItem's result is added as returned; SetIconStep checks icon.item for null before
            // comparing counts.
            _items.Add(PlayerStatus.current.FindItem(itemID));
        }
        // Set only when a card is given: true for attribute uid 0 or the card's own attribute.
        // Without a card it stays false.
        if (card != null) _magnification = data.uid == 0 || data.uid == card.AttributeTypeId;
    }
}
public class CardLevelUpControl : MonoBehaviour
{
    /// <summary>
    /// Preview level and total price. SetAfterLevel and SetPrice push into them, and every step-up
    /// command recomputes when either changes.
    /// </summary>
    private ReactiveProperty<int> _level = new IntReactiveProperty();
    private ReactiveProperty<int> _price = new IntReactiveProperty();

    [SerializeField] private CompositeAnimatorGroup _animator;
    [SerializeField] private ItemGroupTable         _itemTable;

    [Header("LevelUpTarget")]
    [SerializeField] private Text       _beforeLevel;
    [SerializeField] private Text       _afterLevel;
    [SerializeField] private Text       _expPoint;
    [SerializeField] private Image      _expBar;
    [Header("CostSet")]
    [SerializeField] private Text       _coinNumber;
    [Header("OKbtn")]
    [SerializeField] private ButtonAdapter _button;
    [Header("ConfirmDialog")]
    [SerializeField] private DialogControl _confirmDialog;
    [SerializeField] private Text       _confirmCoin;
    [Header("TalkDialog")]
    public CharaTalkBalloon _talk;
    [SerializeField] private Image _campaign;       //お手伝いキャンペーン
    [SerializeField] private Text _campaignText;
    public BoolReactiveProperty isOpen;

    private Card _card;

    private void Awake() 
    {
        _button.onClick.AddListener(OnShowConfirm);
        _button.interactable = false;
        // Chain: the button opens the confirm dialog through OnShowConfirm, and the dialog's OK
        // calls OnLevelUpConfirm. The button starts disabled until OnValueChanged finds a payable
        // selection.
        _confirmDialog.OnNext(OnLevelUpConfirm);
    }

    /// <summary>
    /// Sets _card, which SetIconStep and the preview read, so it has to run before any item is
    /// stepped.
    /// </summary>
    public IEnumerator Initialize(Card card)
    {
        isOpen.Value = true;

        _card = card;
        _itemTable.dataList = new List<Attribute>();

        for (int i = 0; i < DBAccessor.Instance.AttributeType.GetSize(); i++)
        {
            DBaccessor.ATTRIBUTETYPE data = DBAccessor.Instance.AttributeType.GetData(i);
            _itemTable.dataList.Add(new Attribute(data, true, card));
       }
        // Each time the table resets an icon group, its icons get new step commands bound to this
        // screen.
        _itemTable.onIconReset.AddListener(SetIconStep);

        if (CampaignManager.IsCampaign(10001, -1)) {   //お手伝いキャンペーン
            if (_campaign)
                _campaign.gameObject.SetActive(true);
            if (_campaignText) {
                Campaign c = CampaignManager.GetCampaign(10001);
                _campaignText.text = c.Message;
            }
        }

        // Starts with no cost and the card's current level on both sides.
        SetPrice(0);
        SetBeforeLevel(card.level);
        SetAfterLevel(card.level, card.LevelMax);
        SetExp(card.NextExpRatio, 0, card.level >= card.LevelMax);
        StartCoroutine(FeatureTutorialControl.PlayTutorial(601, gameObject));

        _animator.FadeIn ();
        yield return _itemTable.SetScroll(1.0f);
    }

    private void SetIconStep(ItemGroupControl group) {
        group.item.ForEach(icon => {
            // The step-up command is enabled while the icon's step is below the owned count and
            // the previewed level is below LevelMax. _price only triggers recalculation; its value
            // is not used. With 3 owned and step 3, the command is disabled.
            icon.SetStepMax(
                 Observable.CombineLatest( 
                         icon.step.CombineLatest(_price, (x,y)=>icon.item == null ? false : x < icon.item.count),
                        _level ,(x,y) => x && y < _card.LevelMax)
                .ToReactiveCommand(), OnValueChanged);
        });
    }
    
    public void Close() {
        _animator.FadeOut().onComplete.Subscribe( _ => {
            // Steps are cleared after the fade, so the next opening starts with nothing selected.
            GetSelectedItems().ForEach(item => item.step = 0);
            gameObject.SetActive(false);
            isOpen.Value = false;

        } );
    }

    private Item[] GetSelectedItems() {
        List<Item> ret = new List<Item>();
        // Collects items with a positive step from all rows.
        _itemTable.dataList.ForEach( a=> ret.AddRange(a._items.Where(item => item.step > 0 )));
        return ret.ToArray();
    }

    public void OnValueChanged(ItemStepControl item)
    {
        Item[] selected = GetSelectedItems();
        // Experience is computed from PlayerStatus.current.targetCard, while the preview below
        // starts from _card.
        float exp = PlayerStatus.current.targetCard.ConvertToExp(selected);
        // Cost is price times step per item: price 100 at step 3 plus price 50 at step 2 gives
        // 400.
        int price = selected.Sum(a => a.price * a.step);

        // Enabled only when something is selected and the player has at least that many coins.
        _button.interactable = selected.Length > 0 && price <= PlayerStatus.current.coin.Value;

        // Check next value
        Card card = new Card(_card);
        // The gain is applied to a separate Card, so _card keeps its real level until the server
        // answers.
        card.AddExp(exp);
        SetBeforeLevel(_card.level);
        SetAfterLevel(card.level, _card.LevelMax);
        SetExp(card.NextExpRatio, (int)exp, card.level >= card.LevelMax);
        SetPrice(price);
    }
    
    private void OnShowConfirm() {
        Item[] selected = GetSelectedItems();
        // With nothing selected, no dialog opens.
        if (selected.Length > 0) {
            int price = selected.Sum(a => a.price * a.step);
            _confirmCoin.text = MessageBuilder.GetPriceMessage(price);
            _confirmDialog.Show();
        }
    }
    
    private void OnLevelUpConfirm() {
        Item[] selected = GetSelectedItems();
        StartCoroutine(CardLevelUp(_card, selected));
    }
    
    private IEnumerator CardLevelUp(Card card, Item[] items) {
        // Built before the request so the result screen can compare with the pre-request card. The
        // after card is looked up again by id in the callback.
        Card before = new Card(card);
        yield return ApiControl.CardLevelUp(card, items, (ApiCardEnhance res) => {
            Card after = PlayerStatus.current.FindCard(card.id);
            CardLevelUpResult(before, after, res.enhanceResult);
        });
    }
    
    private void CardLevelUpResult(Card before, Card after, int result)
    {        

        Deck.ReplaceCard(before, after);

        CardDetailControl.Mode mode = CardDetailControl.Mode.Detail;
        // Results 1, 2 and 3 choose the normal, rare and super-rare level-up views; any other
        // result keeps the plain detail mode.
        switch (result)
        {
            case 1: mode = CardDetailControl.Mode.LevelUpNormal; break;
            case 2: mode = CardDetailControl.Mode.LevelUpRare; break;
            case 3: mode = CardDetailControl.Mode.LevelUpSuperRare; break;
        }

        HeaderControl.PopState();
        // Steps are cleared and the detail screen is filled only after the fade ends; isOpen turns
        // false last.
        _animator.FadeOut().onComplete.Subscribe(_ => {
            GetSelectedItems().ForEach(item => item.step = 0);
            CardDetailControl.SetCard(before, after, mode);
            gameObject.SetActive(false);
            isOpen.Value = false;
        });

    }

    private void SetBeforeLevel(int level) {
        _beforeLevel.text = Message.MessageManager.Instance.GetMessage(10021, level);
    }

    private void SetAfterLevel(int level, int max)
    {
        _afterLevel.text = MessageBuilder.GetMessage(8236,8237, level, max);
        // Feeds the step-up commands, so reaching LevelMax disables further stepping.
        _level.Value = level;
    }

    private void SetExp(float ratio, int remain, bool isMax)
    {
        _expBar.fillAmount = ratio;
        // Shows the value passed with group separators, 12345 as 12,345, and hides it once the
        // preview is at max level.
        _expPoint.text = remain.ToString("#,0");
        _expPoint.gameObject.SetActive(!isMax);
    }

    private void SetPrice(int price)
    {
        _coinNumber.text = price.ToString("#,0");
        _price.Value = price;
    }
}
}
