/*
 * Runs the card selling screen. Enter rebinds the shared card table so that taps go through
 * OnSelect, which refuses a pick that would push held coins or rare medals past their item
 * maximums, and each change in the selected count refreshes the totals at the bottom. The auto
 * dialog fills the free slots with eligible cards. Both the auto path and the confirm button lead
 * to ShowSaleConfirm, which breaks the selection down by rarity before the confirm dialog opens.
 * Confirming sends the selected card ids to the server, and the reply shows the earned totals and
 * clears the selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Caltenex;
using Caltenex.WebNetwork;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame.CardAndTank
{
    public class StateCardSale : MonoBehaviour, StateBase
    {
        public ListControl listControl;
        [Header("CardSaleUISet")]
        public CompositeAnimatorGroup bottomUIAnimator;
        public ButtonAdapter autoButton;
        public ButtonAdapter clearButton;
        public ButtonAdapter confirmButton;
        public Text coinNumber;
        public Text rareCoinNumber;
        public Text saleNumber;
        [Header("CardSaleConfirmDialog")]
        public DialogControl saleConfirmDialog;
        public CardPriceControl[] cardPrice;
        public Graphic rarityAlert;
        [Header("CardSaleResultDialog")]
        public DialogControl saleResultDialog;
        public Text[] saleResult;
        [Header("CardSaleAutoDialog")]
        public DialogControl saleAutoDialog;
        public Text saleAutoDialogText;

        void Awake()
        {
            // The auto button only opens the dialog; OnSaleAuto is registered as that dialog's
            // OnNext callback, so the automatic pick happens only after the dialog is passed.
            autoButton.onClick.AddListener(saleAutoDialog.Show);
            saleAutoDialog.OnNext(OnSaleAuto);

            clearButton.onClick.AddListener(listControl.cardTableControl.OnClear);
            confirmButton.onClick.AddListener(ShowSaleConfirm);

            saleConfirmDialog.OnNext(OnCardSaleConfirm);

            // Clear and confirm are bound to a command whose can-execute state is "selected count
            // above zero", so with nothing selected neither button acts.
            ReactiveCommand selectCommand = listControl.cardTableControl.selectedCount.Select(a => a > 0).ToReactiveCommand();
            selectCommand.BindTo(clearButton);
            selectCommand.BindTo(confirmButton);
        }

        public IEnumerator Enter()
        {
            // Back runs OnCancel, which deselects every card before leaving.
            HeaderControl.PushState(OnCancel);

            listControl.cardTableControl.gameObject.SetActive(true);
            //画面遷移
            listControl.cardTableControl.switchButton.gameObject.SetActive(true);
            // The switch button is shown but disabled, so the table cannot be switched to tanks
            // while cards are being sold.
            listControl.cardTableControl.switchButton.interactable = false;
            // Long-press handlers are removed and taps go only to OnSelect, replacing whatever the
            // previous state bound to the shared card table.
            listControl.cardTableControl.onHold.RemoveAllListeners();
            listControl.cardTableControl.onSelect.RemoveAllListeners();
            listControl.cardTableControl.onSelect.AddListener(OnSelect);
            // The selection cap comes from common key-value data; the table, the count label and
            // OnSaleAuto's free-slot count all use it.
            var selectedMaxValue = DBaccessor.DB.Instance.CommonKeyValue.IntValue(41000);
            listControl.cardTableControl.selectedMax = selectedMaxValue;
            listControl.cardTableControl.selectedCount.Subscribe(SelectedCount);
            if (saleAutoDialogText != null)
            {
                saleAutoDialogText.text = Message.MessageManager.Instance.GetMessage(15617, selectedMaxValue);
            }
            listControl.cardTableControl.OnLayout();
            listControl.cardTableControl.title.text = MessageBuilder.GetMessage(8225);
            listControl.cardTableControl.NoDataText = MessageBuilder.GetMessage(8234);//売却するカードが選択されていません。
            listControl.tankTableControl.gameObject.SetActive(false);

            bottomUIAnimator.gameObject.SetActive(true);
            bottomUIAnimator.FadeIn();
            // Enter finishes only once the bottom UI fade-in has stopped; Exit deactivates that UI
            // only after its fade-out stops.
            yield return new WaitUntil(() => bottomUIAnimator.isPlaying.Value == false);
        }

        public IEnumerator Exit()
        {
            bottomUIAnimator.FadeOut();
            yield return new WaitUntil(() => bottomUIAnimator.isPlaying.Value == false);
            bottomUIAnimator.gameObject.SetActive(false);
        }

        /// <summary>
        /// Both totals are recomputed from the whole selected list on every count change rather
        /// than adjusted by the change, so deselecting needs no separate path; "#,0" prints whole
        /// numbers with group separators, e.g. 12345 as 12,345 under a comma culture.
        /// </summary>
        public void SelectedCount(int value)
        {
            saleNumber.text = MessageBuilder.GetCountMessage(value, listControl.cardTableControl.selectedMax);
            int coinValue = listControl.cardTableControl.selectedList.Sum(card => card.coinPrice);
            int rareValue = listControl.cardTableControl.selectedList.Sum(card => card.rareMedalPrice);
            coinNumber.text = coinValue.ToString("#,0");
            rareCoinNumber.text = rareValue.ToString("#,0");
        }

        void OnSelect(CardIconControl icon)
        {
            // Only picking a new card is checked; tapping an already selected card goes straight
            // to SelectIcon, so deselecting is never refused.
            if (!icon.Selected)
            {
                var selectedList = listControl.cardTableControl.selectedList;
                var coinCount = selectedList.Sum(card => card.coinPrice);
                // Worked: with 300 coins already selected, a 200-coin card and 600 held, the total
                // is 1100, which is refused when the coin maximum is 1000.
                coinCount += icon.card.coinPrice;
                //所持金額
                coinCount += PlayerStatus.current.coin.Value;
                // On either overflow the method returns before SelectIcon, so the card stays
                // unselected and the totals do not change.
                if (coinCount > DBaccessor.DB.Instance.ItemInfo.max(DBaccessor.ITEMINFO.GameCoin))
                {
                    //title
                    var okMsg = Message.MessageManager.Instance.GetMessage(10051);
                    //msg
                    var overMsg = Message.MessageManager.Instance.GetMessage(17932);
                    HeaderControl.ShowAlertDialog(okMsg, overMsg);
                    return;
                }

                var rareCount = selectedList.Sum(card => card.rareMedalPrice);
                rareCount += icon.card.rareMedalPrice;
                // Rare medals are checked the same way, using the held count of the rare medal item against
                // that item's maximum.
                rareCount += PlayerStatus.current.FindItem(DBaccessor.ITEMINFO.RareMedal).count;

                if (rareCount > DBaccessor.DB.Instance.ItemInfo.max(DBaccessor.ITEMINFO.RareMedal))
                {
                    //title
                    var rareOKMsg = Message.MessageManager.Instance.GetMessage(10052);
                    //msg
                    var rareOverMsg = Message.MessageManager.Instance.GetMessage(17932);
                    HeaderControl.ShowAlertDialog(rareOKMsg, rareOverMsg);
                    return;
                }
            }

            listControl.cardTableControl.SelectIcon(icon);
        }

        private void ShowSaleConfirm()
        {
            // With nothing selected it goes back instead of opening the dialog; this also happens
            // when OnSaleAuto ends with an empty selection.
            if (listControl.cardTableControl.selectedList.Count > 0)
            {
                // Rarities 1 to 5 map to cardPrice[0] to cardPrice[4], so cardPrice needs at least
                // five entries; a card of any other rarity appears in no row here.
                for (int i = 0; i < 5; i++)
                {
                    var rarity = i + 1;
                    var currentList = listControl.cardTableControl.selectedList.Where(card => card.Rarity == rarity);
                    var priceControl = cardPrice[i];
                    priceControl.selectCountNumber.text = MessageBuilder.GetMessage(9911, currentList.Count());
                    priceControl.coinPriceNumber.text = currentList.Sum(card => card.coinPrice).ToString("#,0");
                    priceControl.rareMedalPriceNumber.text = currentList.Sum(card => card.rareMedalPrice).ToString("#,0");
                }

                // The warning shows when any selected card's rarity is at or above the threshold
                // read from common key-value data.
                rarityAlert.gameObject.SetActive(listControl.cardTableControl.selectedList.Any(a => a.Rarity >= DBaccessor.DB.Instance.CommonKeyValue.IntValue(41001)));

                saleConfirmDialog.Show();
            }
            else
            {
                //メニュー画面へ戻る
                HeaderControl.OnBack();
            }
        }

        private void OnCardSaleConfirm()
        {
            // Only the ids of the selected cards are sent; the callback still works on the
            // selected list.
            StartCoroutine(ApiControl.CardSale(listControl.cardTableControl.selectedList.Select(a=>a.id).ToArray(), res =>
            {
                // SetResultCardSale runs first, while the selected list still holds the sold
                // cards.
                SetResultCardSale();
                listControl.cardTableControl.OnClear();
                listControl.cardTableControl.OnLayout();
                saleResultDialog.Show();
            }));
        }

        private void SetResultCardSale()
        {
            //獲得合計　入手したコインレア金の合計
            int coinValue = listControl.cardTableControl.selectedList.Sum(card => card.coinPrice);
            int rareValue = listControl.cardTableControl.selectedList.Sum(card => card.rareMedalPrice);

            saleResult[0].text = coinValue.ToString("#,0");
            saleResult[1].text = rareValue.ToString("#,0");
        }

        private void OnSaleAuto()
        {
            // Free slots: with a cap of 20 and 5 cards already chosen, up to 15 cards are added; a
            // result of zero or less adds none.
            int needsCount = listControl.cardTableControl.selectedMax - listControl.cardTableControl.selectedList.Count;  //それ以外のカード数
            var selectedList = listControl.cardTableControl.selectedList;
            // The running totals start from the current selection plus what the player holds,
            // which is the same base that OnSelect checks against.
            var coinCount = selectedList.Sum(card => card.coinPrice);
            coinCount += PlayerStatus.current.coin.Value;
            var rareCount = selectedList.Sum(card => card.rareMedalPrice);
            rareCount += PlayerStatus.current.FindItem(DBaccessor.ITEMINFO.RareMedal).count;
            var coinMax = DBaccessor.DB.Instance.ItemInfo.max(DBaccessor.ITEMINFO.GameCoin);
            var rareMax = DBaccessor.DB.Instance.ItemInfo.max(DBaccessor.ITEMINFO.RareMedal);
            // Candidates are isPenny cards not already selected, taken in dataList order; because
            // the query is lazy, Take stops pulling once needsCount cards are accepted, so the
            // totals count only the cards actually picked.
            var autoList = listControl.cardTableControl.dataList.Except(selectedList).Where(card => card.isPenny).Where(card =>
            {
                // A card that would overflow is skipped, but a cheaper later card can still fit:
                // with coinMax 1000, a base of 900 and candidates priced 200 then 50, the first is
                // skipped and the second is taken, for 950.
                if (coinCount + card.coinPrice > coinMax || rareCount + card.rareMedalPrice > rareMax)
                {
                    return false;
                }
                coinCount += card.coinPrice;
                rareCount += card.rareMedalPrice;
                return true;
            }).Take(needsCount).ToList();
            listControl.cardTableControl.SelectRange(autoList);
            // The confirm dialog opens right away, so the player reviews the automatic pick before
            // anything is sold.
            ShowSaleConfirm();
        }

        void OnCancel()
        {
            // Each selected card's flag and selection number are reset here before OnClear, and
            // then the screen goes back.
            listControl.cardTableControl.selectedList.ForEach(card =>
            {
                card.isSelected = false;
                card.selectNumber = 0;
            });
            listControl.cardTableControl.OnClear();
            HeaderControl.OnBack();
        }
    }
}
