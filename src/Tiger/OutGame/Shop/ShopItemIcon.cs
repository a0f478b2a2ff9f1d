/*
 * Binds one ShopItem to a shop list cell. SetData pushes its values into whichever serialized
 * widgets are assigned and skips any left empty. Start calls SetData again with the stored item,
 * so an item given before Start is applied once the component runs. A one-second UniRx interval,
 * started in Awake, keeps the reset countdown current while the item is sold out.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Tiger.OutGame.Shop
{
    public class ShopItemIcon : MonoBehaviour, IDataHandler<ShopItem>
    {
        /// <summary>
        /// ショップアイテム
        /// </summary>
        public ShopItem Item
        {
            get
            {
                return _shopItem;
            }
        }

        /// <summary>
        /// 変数設定
        /// </summary>
        /// <param name="data">データ</param>
        public void SetData(ShopItem data)
        {
            _shopItem = data;
            // A null item is stored, so Item returns null, but every widget keeps showing the
            // previous item's values.
            if (_shopItem == null)
            {
                return;
            }
            //商品アイコン
            if (_itemIcon)
            {
                // Only one of the three product images is visible: the banner when an icon is set,
                // otherwise the tank icon for tanks and the item icon for anything else. All three
                // are loaded with ProductIcon whether they are shown or not.
                _itemIcon.gameObject.SetActive(!_shopItem.IsTank && !_shopItem.IsSetIcon);
                ImageCache.SubscribeToImage(_itemIcon, _shopItem.ProductIcon);
            }
            //商品アイコン
            if (_tankIcon)
            {
                _tankIcon.gameObject.SetActive(_shopItem.IsTank && !_shopItem.IsSetIcon);
                ImageCache.SubscribeToImage(_tankIcon, _shopItem.ProductIcon);
            }
            //商品バナー
            if (_itemBanner)
            {
                _itemBanner.gameObject.SetActive(_shopItem.IsSetIcon);
                ImageCache.SubscribeToImage(_itemBanner, _shopItem.ProductIcon);
            }
            //商品名
            if (_itemName)
            {
                _itemName.text = _shopItem.ProductName;
            }
            //商品数量
            if(_itemNumber)
            {
                _itemNumber.gameObject.SetActive(true);
                _itemNumber.text = _shopItem.ProductNumber;
            }
            //コスト
            if(_moneyNumber)
            {
                // "#,0" groups thousands with no decimals; for example a cost of 12345 shows as
                // 12,345, with the separator taken from the current culture.
                _moneyNumber.text = _shopItem.Cost.ToString("#,0");
            }
            //コストアイコン
            if(_moneyIcon)
            {
                _moneyIcon.gameObject.SetActive(true);
                ImageCache.SubscribeToImage(_moneyIcon, _shopItem.CostIcon);
            }
            //残数アイコン
            if(_remainIcon)
            {
                // The remaining-count icon shows only while purchases remain, and the disable
                // object below shows exactly when none remain. SetRemainIconActive can override
                // this icon later.
                _remainIcon.gameObject.SetActive(_shopItem.RemainTimes > 0);
            }
            //残数
            if(_remainNumber)
            {
                _remainNumber.text = _shopItem.RemainTimes.ToString();
            }
            //閉鎖オブジェクト
            if (_disableObject)
            {
                _disableObject.SetActive(_shopItem.RemainTimes == 0);
            }
            //リセット時間
            if (_resetText)
            {
                // The span is ResetTime minus the server's current time; a reset 90 minutes away
                // passes a 1:30:00 TimeSpan to template 13093.
                _resetText.text = MessageBuilder.GetTimeSpanMessage(13093
                    , _shopItem.ResetTime - Caltenex.WebNetwork.Utility.NowServerDateTime());
            }
            //制限アイコン
            if (_limitIcon)
            {
                _limitIcon.gameObject.SetActive(_shopItem.HasLimit);
            }
            //制期限
            if (_limitNumber)
            {
                // The end time is written even for unlimited items; only _limitIcon follows
                // HasLimit.
                _limitNumber.text = Message.MessageManager.Instance.GetMessage(18749, _shopItem.LimitTime.ToShortDateTime());
            }
            //背景画像
            if (_bgImage)
            {
                // A BGImage of 0 falls back to the fixed image id 600101.
                uint id = _shopItem.BGImage != 0 ? _shopItem.BGImage : 600101u;
                ImageCache.SubscribeToImage(_bgImage, id);
            }
        }


        private void Awake()
        {
            // AddTo(this) ties the subscription to this component's object, so the ticks stop when
            // that object is destroyed.
            Observable.Interval(TimeSpan.FromSeconds(1))
                .Subscribe((_) =>
                {
                    UpdateReset();
                }).AddTo(this);
        }

        private void Start()
        {
            // Re-applies whatever item SetData stored before Start, and does nothing if none was
            // set.
            SetData(_shopItem);
        }

        private void UpdateReset()
        {
            if (_resetText == null || _shopItem == null)
            {
                return;
            }
            // Only sold-out items (RemainTimes 0) have their countdown refreshed each second. For
            // the others, the text written by SetData stays as it is.
            if (_shopItem.RemainTimes != 0)
            {
                return;
            }
            _resetText.text = MessageBuilder.GetTimeSpanMessage(13093
                , _shopItem.ResetTime - Caltenex.WebNetwork.Utility.NowServerDateTime());
        }

        /// <summary>
        /// 残回数表示
        /// </summary>
        /// <param name="value"></param>
        public void SetRemainIconActive(bool value)
        {
            // Overrides the visibility that SetData derived from RemainTimes. A later SetData call
            // sets it again.
            if (_remainIcon)
            {
                _remainIcon.gameObject.SetActive(value);
            }
        }

        [SerializeField]
        private ButtonAdapter _buyButton; //購入ボタン
        [SerializeField]
        private Image _itemIcon; //商品アイコン
        [SerializeField]
        private Image _tankIcon; //商品アイコン
        [SerializeField]
        private Image _itemBanner; //商品バナー
        [SerializeField]
        private Text _itemName; //商品名
        [SerializeField]
        private Text _itemNumber; //商品数
        [SerializeField]
        private Image _moneyIcon; //コストアイコン
        [SerializeField]
        private Text _moneyNumber; //コスト数
        [SerializeField]
        private Image _remainIcon; //回数アイコン
        [SerializeField]
        private Text _remainNumber; //回数
        [SerializeField]
        private GameObject _disableObject; //閉鎖オブジェクト
        [SerializeField]
        private Text _resetText; //リセット時間
        [SerializeField]
        private Image _limitIcon; //限定アイコン
        [SerializeField]
        private Text _limitNumber; //リミット時間
        [SerializeField]
        private Image _bgImage; //背景画像

        private ShopItem _shopItem;
    }
}
