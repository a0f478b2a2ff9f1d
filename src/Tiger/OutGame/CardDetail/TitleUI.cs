/*
 * Shows the card's school icon and name, its name and its lock state, and handles locking and
 * selling. The lock button flips isLock and sends it through ApiControl.CardState. The sale button
 * fills a price dialog, and confirming it checks the coin and rare medal caps before calling
 * ApiControl.CardSale and showing the result dialog. Closing the result dialog calls
 * HeaderControl.OnBack. SetData stores the card that every handler reads, and each call adds
 * another cardDetailMode subscription tied to this component.
 */
using Caltenex.WebNetwork;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Message;

namespace Tiger.OutGame.CardDetail
{
    public class TitleUI : MonoBehaviour
    {
        [SerializeField] private ButtonAdapter _lockButton;
        [SerializeField] private Toggle _lockToggle;
        [SerializeField] private Image _schoolIcon;
        [SerializeField] private Text _schoolName;
        [SerializeField] private Text _cardName;
        [SerializeField] private ButtonAdapter _saleButton;

        [Header("CardSaleConfirmDialog")]
        [SerializeField] private DialogControl _saleConfirmDialog;
        /// <summary>
        /// Holds one row per rarity from 1 to 5, indexed by rarity minus one. OnSaleButton reads
        /// five entries.
        /// </summary>
        [SerializeField] private CardPriceControl[] _cardPrice;
        [SerializeField] private Graphic _rarityAlert;

        [Header("CardSaleResultDialog")]
        [SerializeField] private DialogControl _saleResultDialog;
        [SerializeField] private Text[] _saleResult;

        private Card _card;

        /// <summary>
        /// データ設定
        /// </summary>
        public void SetData(Card card)
        {
            _card = card;

            // 固定反映
            _lockToggle.isOn = _card.isLock;

            // アイコン
            ImageCache.SubscribeToImage(_schoolIcon, _card.SchoolIcon);

            // 名称
            _schoolName.text = _card.SchoolName;
            _cardName.text = _card.CardName;

            _saleButton.SetDisabledDisplay(_card.canSale);
            PlayerStatus.current.cardDetailMode.Subscribe(SetMode).AddTo(this);
        }

        /// <summary>
        /// モード切替
        /// </summary>
        public void SetMode(CardDetailControl.Mode mode)
        {
            if (mode == CardDetailControl.Mode.CardCheck)
            {
                _lockButton.gameObject.SetActive(false);
                _saleButton.gameObject.SetActive(false);
            }
        }

        void Awake()
        {
            _lockButton.onClick.AddListener(OnLockButton);
            _saleButton.onClick.AddListener(OnSaleButton);
            _saleConfirmDialog.OnNext(OnSaleConfirm);
            _saleResultDialog.onClose.AddListener(_ =>
            {
                HeaderControl.OnBack();
            });
        }

        /// <summary>
        /// カード固定ボタンコールバック
        /// </summary>
        private void OnLockButton()
        {
            if (_card == null)
            {
                return;
            }

            // The button stays disabled until the request's callback runs. isLock is flipped on
            // the card before the request is sent.
            _lockButton.interactable = false;
            _card.isLock = !_card.isLock;
            StartCoroutine(ApiControl.CardState(new[] {_card}, _ =>
            {
                // 通信終了
                _lockButton.interactable = true;
                // Refreshes the sale button's display from canSale once the request returns.
                _saleButton.SetDisabledDisplay(_card.canSale);
            }));
        }

        /// <summary>
        /// カード売却ボタンコールバック
        /// </summary>
        private void OnSaleButton()
        {
            if (_card == null)
            {
                return;
            }

            if (_card.canSale)
            {
                // Only the row matching the card's rarity shows a count of 1 and the card's
                // prices. For example, rarity 3 fills _cardPrice[2], and every other row shows 0.
                for (int i = 0; i < 5; i++)
                {
                    int rarity = i + 1;
                    CardPriceControl priceControl = _cardPrice[i];
                    if (rarity == _card.Rarity)
                    {
                        priceControl.selectCountNumber.text = MessageBuilder.GetMessage(9911, 1);
                        priceControl.coinPriceNumber.text = _card.coinPrice.ToString("#,0");
                        priceControl.rareMedalPriceNumber.text = _card.rareMedalPrice.ToString("#,0");
                    }
                    else
                    {
                        priceControl.selectCountNumber.text = MessageBuilder.GetMessage(9911, 0);
                        priceControl.coinPriceNumber.text = "0";
                        priceControl.rareMedalPriceNumber.text = "0";
                    }
                }
                // The extra alert appears only for rarity 3 and above.
                _rarityAlert.gameObject.SetActive(_card.Rarity >= 3);
                _saleConfirmDialog.Show();
            }
            else
            {
                HeaderControl.ShowAlertDialog(
                    MessageManager.Instance.GetMessage(10378),
                    MessageManager.Instance.GetMessage(10377),
                    MessageManager.Instance.GetMessage(10379));
            }
        }

        /// <summary>
        /// カード売却確認ダイアログで「OK」押下時の処理
        /// </summary>
        private void OnSaleConfirm()
        {
            if (_card == null)
            {
                return;
            }

            // コイン最大チェック
            int coin = _card.coinPrice;
            // The sale is refused when held coins plus the price would pass the cap for item
            // 10000. For example, 990 held plus 20 against a cap of 1000 gives 1010, so the alert
            // is shown and nothing is sent.
            coin += PlayerStatus.current.coin.Value;
            if (coin > DBaccessor.DB.Instance.ItemInfo.get_max(10000))
            {
                var message = MessageManager.Instance.GetMessage(10051);
                var title = MessageManager.Instance.GetMessage(17932);
                HeaderControl.ShowAlertDialog(message, title, "OK");
                return;
            }

            // レアメダル最大チェック
            int rareMedal = _card.rareMedalPrice;
            // Applies the same cap check to the count of item 13000 plus the card's rare medal
            // price.
            rareMedal += PlayerStatus.current.FindItem(13000).count;
            if (rareMedal > DBaccessor.DB.Instance.ItemInfo.get_max(13000))
            {
                var message = MessageManager.Instance.GetMessage(10052);
                var title = MessageManager.Instance.GetMessage(17932);
                HeaderControl.ShowAlertDialog(message, title, "OK");
                return;
            }

            var cardList = new System.Collections.Generic.List<long>();
            cardList.Add(_card.id);
            // The result dialog shows the prices read from _card when the callback runs, not
            // values taken from the response.
            StartCoroutine(ApiControl.CardSale(cardList.ToArray(),
                res =>
                {
                    // 結果を表示
                    var saleCoin = _card.coinPrice;
                    var saleRareMedal = _card.rareMedalPrice;
                    _saleResult[0].text = saleCoin.ToString("#,0");
                    _saleResult[1].text = saleRareMedal.ToString("#,0");
                    _saleResultDialog.Show();
                }));
        }

        /// <summary>
        /// ボタン類の有効化
        /// </summary>
        public void SetEnable(bool enable)
        {
            // _card must be set. The sale button shows as enabled only when both enable and
            // canSale are true.
            _lockButton.interactable = enable;
            _saleButton.interactable = enable;
            _saleButton.SetDisabledDisplay(enable && _card.canSale);
        }
    }
}
