/*
 * Runs the in-game shop screen. StartShop loads player data and the shop list into a category
 * table, then picks a starting category. SetShopCategory shows that category's cost balance and
 * items. Choosing an item opens one of two confirmation dialogs, depending on whether it is an
 * item or a card. Confirming checks funds, extension limits and capacity, in that order, before
 * calling the purchase API. Closing the result dialog runs StartShop again, so lists and counts
 * reload and the same category, remembered in _id, is selected again. A separate dialog shows
 * legal text whose matched phrase opens a bookmark.
 */
namespace Tiger.OutGame.Shop
{
    using Caltenex.WebNetwork;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// ショップを管理するコントロールクラスです。
    /// </summary>
    public class ShopControl : GenericTableControl<ShopItemIcon, ShopItem>
    {
        [SerializeField]
        ShopCategoryTable _category;
        [SerializeField]
        ItemIconControl _costItem;
        [SerializeField]
        DialogControl _buyConfirmItem;
        [SerializeField]
        ShopItemIcon _buyConfirmItemIcon;
        [SerializeField]
        Text _buyConfirmItemDetail;
        [SerializeField]
        DialogControl _buyConfirmCard;
        [SerializeField]
        ShopItemIcon _buyConfirmCardIcon;
        [SerializeField]
        DialogControl _buyResult;
        [SerializeField]
        ShopItemIcon _buyResultIcon;
        [SerializeField]
        DialogControl _systemError;
        [SerializeField]
        DialogControl _legal;
        [SerializeField]
        RegexHypertext _legalText;
        [SerializeField]
        ButtonAdapter _cashShop;
        [SerializeField]
        BookmarkControl _bookmark;
        [SerializeField]
        ButtonAdapter _accountingButton;

        uint _id;
        ShopCategory _currentCategory = null;
        ShopItem _selectItem = null;

        void Start()
        {
            // Selecting a category icon switches the item table. Selecting an item icon in this
            // table starts the purchase flow.
            _category.onSelect.AddListener(OnShopCategory);

            onSelect.AddListener(OnBuySelect);
            _buyConfirmItem.OnNext(OnBuyConfrim);
            _buyConfirmCard.OnNext(OnBuyConfrim);
            _buyResult.onClose.AddListener(_ =>
            {
                StartCoroutine(StartShop());
            });
            _cashShop.onClick.AddListener(() => { HeaderControl.OnShop(true); });
            _accountingButton.onClick.AddListener(OnAccounting);

            //規約ページ設定
            string url = string.Empty;
            // Bookmark 6 supplies the URL inserted into the legal text. If it is missing, an empty
            // string is inserted.
            Bookmark bookmark = Tiger.Common.BookmarkManager.GetBookmark(6u);
            if (bookmark != null){ url = bookmark.url; }

            _legal.titleText.text = Message.MessageManager.Instance.GetMessage(19944);
            _legalText.text = Message.MessageManager.Instance.GetMessage(19945, new object[]{url});
            // Clicking the matched phrase in the legal text calls OnLegalOperation. raycastTarget
            // is enabled so the text can receive clicks.
            _legalText.SetClickableByRegex("こちら", Color.blue, OnLegalOperation);
            _legalText.raycastTarget = true;

            if (HeaderControl.IsAlive())
            {
                HeaderControl.SetBG(10003, true);
            }

            StartCoroutine(StartShop());
        }

        IEnumerator StartShop()
        {
            yield return PlayerStatus.current.LoadData();

            // ショップリストを取得
            yield return ApiControl.ShopList(res => _category.SetNwoList(res.response.replace.game_money_shop_category_list));

            // カテゴリテーブルを初期化
            if (_category.dataList.Count == 0) { yield break; }
            // The page size equals the category count, so every category fits on a single page.
            _category.pageSize = _category.dataList.Count;
            yield return _category.SetScroll(1);
            _category.Refresh();

            // 開始時のカテゴリを決定
            ShopCategory category = _category.dataList.Find(a => (a.Id == _id));
            if (category == null && _category.dataList.Count > 0)
            {
                category = _category.dataList[0];
            }

            yield return SetShopCategory(category);
        }

        void OnShopCategory(ShopCategoryIcon categoryIcon)
        {
            StartCoroutine(SetShopCategory(categoryIcon.Data));
        }

        IEnumerator SetShopCategory(ShopCategory category)
        {
            if (category == null) { yield break; }

            _id = category.Id;
            _currentCategory = category;

            // 表示を更新
            Item item = category.GetCostItem();
            _costItem.SetData(item);
            if (_costItem.itemNumber)
            {
                // The count is shown with thousands separators, for example 12345 becomes
                // "12,345".
                _costItem.itemNumber.text = item.count.ToString("#,0");
            }
            // The table now shares the category's own item list, and pageSize makes all its items
            // appear on one page.
            dataList = category.ItemList;
            pageSize = dataList.Count;
            yield return SetScroll();
            Refresh();
        }

        void OnBuySelect(ShopItemIcon itemIcon)
        {
            // An item at zero remaining purchases stays blocked until its reset time passes. After
            // that it can be selected even though RemainTimes is still 0.
            ShopItem selectItem = itemIcon.Item;
            // 回数制限による購入制御
            if (selectItem.RemainTimes == 0)
            {
                // 制限回数到達 かつ リセット時間前
                if ((selectItem.ResetTime - Utility.NowServerDateTime()).TotalSeconds > 0)
                { return; }
            }

            // The selected item is stored for OnBuyConfrim, which both confirmation dialogs use.
            _selectItem = selectItem;
            if (selectItem.IsItem)
            {
                // 確認ボタンを押せる状態にする
                _buyConfirmItem.alertButton.interactable = true;
                _buyConfirmItemDetail.text = _selectItem.GetDetail();
                _buyConfirmItemIcon.SetData(_selectItem);
                _buyConfirmItemIcon.SetRemainIconActive(false);
                _buyConfirmItem.messageText.text = Message.MessageManager.Instance.GetMessage(20379, new object[]{_selectItem.CostName, _selectItem.Cost});
                _buyConfirmItem.Show();
            }
            else
            {
                // 確認ボタンを押せる状態にする
                _buyConfirmCard.alertButton.interactable = true;
                _buyConfirmCardIcon.SetData(_selectItem);
                _buyConfirmCardIcon.SetRemainIconActive(false);
                _buyConfirmCard.messageText.text = Message.MessageManager.Instance.GetMessage(20379, new object[]{_selectItem.CostName, _selectItem.Cost});
                _buyConfirmCard.Show();
            }
        }

        bool IsEnoughCost(ShopCategory category, ShopItem item)
        {
            Item cost = category.GetCostItem();
            switch (cost.item_group)
            {
                case Item.GROUP_CONSUMABLE:
                    Item consumable = PlayerStatus.current.FindItem(cost.item_id);
                    if (consumable.count < item.Cost) { return false; }
                    break;
                case Item.GROUP_CASH:
                    // item_idが有償無償が格納される。
                    int cash = (cost.item_id == 0) ? PlayerStatus.current.totalCashPoint : PlayerStatus.current.paidCashPoint;
                    if (cash < item.Cost) { return false; }
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true when every product still fits. It returns false when a consumable would
        /// exceed its max, when a front-hair or face costume is already found in the network
        /// costume lists, when an unknown group appears, or when the cards or tanks would exceed
        /// their capacity.
        /// </summary>
        bool IsOver(ShopItem shopItem)
        {
            List<Item> items = shopItem.Products;
            int cardCount = 0;
            int tankCount = 0;

            foreach (Item item in items)
            {
                switch (item.item_group)
                {
                    case Item.GROUP_CONSUMABLE:
                        Item consumable = PlayerStatus.current.FindItem(item.item_id);
                        if (consumable.count + item.count > consumable.max) { return false; }
                        break;
                    case Item.GROUP_CASH:
                        break;
                    case Item.GROUP_CARD:
                        cardCount += item.count;
                        break;
                    case Item.GROUP_TANK:
                        tankCount += item.count;
                        break;
                    case Item.GROUP_HAIR_CUSTOMIZE:
                        break;
                    case Item.GROUP_HAIR_FRONT_CUSTOMIZE:
                        if (Tiger.Common.Data.Instance.network_data.costume_list_hair != null)
                        {
                            NwoCostumeInfo costumeData = Tiger.Common.Data.Instance.network_data.costume_list_hair.Find(a => (a.costume_uid == item.item_id));

                            if (costumeData != null)
                            {
                                return false;
                            }
                        }
                        break;
                    case Item.GROUP_FACE_CUSTOMIZE:
                        if (Tiger.Common.Data.Instance.network_data.costume_list_body != null)
                        {
                            NwoCostumeInfo costumeData = Tiger.Common.Data.Instance.network_data.costume_list_body.Find(a => (a.costume_uid == item.item_id));

                            if (costumeData != null)
                            {
                                return false;
                            }
                        }
                        break;
                    case Item.GROUP_CARD_EXTEND:
                        break;
                    case Item.GROUP_TANK_EXTEND:
                        break;
                    default:
                        return false;
                }
            }

            // Cards from all products are summed before the check. Example: 95 owned, cardMax 100
            // and two products of 3 cards each give 95 + 6 = 101 > 100, which returns false.
            if (PlayerStatus.current.cardList.Count + cardCount > PlayerStatus.current.cardMax) { return false; }
            if (PlayerStatus.current.tankList.Count + tankCount > PlayerStatus.current.tankMax) { return false; }

            return true;
        }

        // カード置き場、アクアリウム拡張が上限に近いかどうか
        private bool IsExtendOver(ShopItem shopItem)
        {
            // Returns true when the total card and tank extensions keep each max within the limits
            // read from CommonKeyValue. Groups without extensions pass, and an unknown group
            // returns false.
            List<Item> items = shopItem.Products;
            int cardExtendCount = 0;
            int tankExtendCount = 0;

            foreach (Item item in items)
            {
                switch (item.item_group)
                {
                    case Item.GROUP_CONSUMABLE:
                        break;
                    case Item.GROUP_CASH:
                        break;
                    case Item.GROUP_CARD:
                        break;
                    case Item.GROUP_TANK:
                        break;
                    case Item.GROUP_HAIR_CUSTOMIZE:
                        break;
                    case Item.GROUP_HAIR_FRONT_CUSTOMIZE:
                        break;
                    case Item.GROUP_FACE_CUSTOMIZE:
                        break;
                    case Item.GROUP_CARD_EXTEND:
                        cardExtendCount += item.count;
                        break;
                    case Item.GROUP_TANK_EXTEND:
                        tankExtendCount += item.count;
                        break;
                    default:
                        return false;
                }
            }
            
            // Example: cardMax 180 plus an extension of 30 against a limit of 200 gives 210 > 200,
            // so the purchase is refused.
            if (cardExtendCount > 0 && PlayerStatus.current.cardMax + cardExtendCount > DBaccessor.DB.Instance.CommonKeyValue.get_value_int(4001u))
            {
                return false;
            }
            if (tankExtendCount > 0 && PlayerStatus.current.tankMax + tankExtendCount > DBaccessor.DB.Instance.CommonKeyValue.get_value_int(11001u))
            {
                return false;
            }

            return true;
        }

        void OnBuyConfrim()
        {
            string buyMessage = Message.MessageManager.Instance.GetMessage(19899);

            // Only the first failing check shows its alert, in this order: funds, extension limit,
            // capacity. The API is called only when all three pass.
            if (!IsEnoughCost(_currentCategory, _selectItem))
            {
                Item cost = _currentCategory.GetCostItem();
                string costMessage = Message.MessageManager.Instance.GetMessage(19902, new object[]{cost.name});
                HeaderControl.ShowAlertDialog(costMessage, buyMessage, "OK", null, false);
            }
            else if (!IsExtendOver(_selectItem))
            {
                string message = Message.MessageManager.Instance.GetMessage(19900);
                HeaderControl.ShowAlertDialog(message, buyMessage, "OK", null, false);
            }
            else if (!IsOver(_selectItem))
            {
                string message = Message.MessageManager.Instance.GetMessage(19901);
                HeaderControl.ShowAlertDialog(message, buyMessage, "OK", null, false);
            }
            else
            {
                // On success, a sound plays and the result dialog opens. Closing that dialog
                // reloads the shop through StartShop.
                StartCoroutine(ApiControl.ShopPurchase(_selectItem.ShopId, _res =>
                {
                    Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_1058);
                    
                    _buyResultIcon.SetData(_selectItem);
                    _buyResultIcon.SetRemainIconActive(false);
                    _buyResult.Show();
                }, null));
            }
        }

        void OnAccounting()
        {
            _legal.Show();
        }

        // 利用規約押下時にWEBView制御
        void OnLegalOperation(string text)
        {
            // Bookmark 11 is opened only if it exists; otherwise the click does nothing.
            Bookmark bookmark = Tiger.Common.BookmarkManager.GetBookmark(11u);

            if(bookmark != null)
            {
                bookmark.OpenURL();
            }
        }
    }
}
