/*
 * Runs the tank selling screen with the same flow as card selling, but with a single coin total.
 * Enter rebinds the shared tank table to OnSelect, sets a selection cap from common key-value data
 * and subscribes the count and coin labels to the selected count. OnSelect refuses a new pick that
 * would push held coins past the maximum of the item looked up with 10000u. ShowSaleConfirm fills
 * the confirm dialog, and confirming sends the selected tanks to the server; the reply fills in
 * the result, clears the selection and lays out the list again.
 */
using System;
using System.Collections;
using System.Linq;
using Caltenex;
using Caltenex.WebNetwork;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame.CardAndTank
{
    public class StateTankSale : MonoBehaviour, StateBase
    {
        public ListControl listControl;
        [Header("TankSaleUISet")]
        public CompositeAnimatorGroup bottomUIAnimator;
        public ButtonAdapter clearButton;
        public ButtonAdapter confirmButton;
        public Text coinNumber;
        public Text saleNumber;
        [Header("TankSaleConfirmDialog")]
        public DialogControl confirmDialog;
        public Text confirmCoin;
        public Text confirmSale;
        public Graphic rarityAlert;
        [Header("TankSaleResultDialog")]
        public DialogControl resultDialog;
        public Text saleResult;

        void Awake()
        {
            clearButton.onClick.AddListener(listControl.tankTableControl.OnClear);
            confirmButton.onClick.AddListener(ShowSaleConfirm);

            confirmDialog.OnNext(OnSaleConfirm);

            // Clear and confirm are bound to a command whose can-execute state is "selected count
            // above zero", so with nothing selected neither button acts.
            ReactiveCommand selectCommand = listControl.tankTableControl.selectedCount.Select(a => a > 0).ToReactiveCommand();
            selectCommand.BindTo(clearButton);
            selectCommand.BindTo(confirmButton);
        }

        public IEnumerator Enter()
        {
            // Back runs OnCancel, which deselects every tank before leaving.
            HeaderControl.PushState(OnCancel);

            listControl.tankTableControl.gameObject.SetActive(true);
            //画面遷移
            listControl.tankTableControl.switchButton.gameObject.SetActive(true);
            // The switch button is shown but disabled, so the table stays on tanks during the
            // sale.
            listControl.tankTableControl.switchButton.interactable = false;
            listControl.tankTableControl.onHold.RemoveAllListeners();
            listControl.tankTableControl.onSelect.RemoveAllListeners();
            listControl.tankTableControl.onSelect.AddListener(OnSelect);
            listControl.tankTableControl.selectedMax = DBaccessor.DB.Instance.CommonKeyValue.IntValue(42000);
            listControl.tankTableControl.selectedCount.Subscribe(SelectedCount);
            listControl.tankTableControl.OnLayout();
            listControl.tankTableControl.title.text = MessageBuilder.GetMessage(9899);//戦車売却
            listControl.tankTableControl.NoDataText = MessageBuilder.GetMessage(9904);//売却する戦車が選択されていません。
            listControl.cardTableControl.gameObject.SetActive(false);

            bottomUIAnimator.gameObject.SetActive(true);
            bottomUIAnimator.FadeIn();
            yield return new WaitUntil(() => bottomUIAnimator.isPlaying.Value == false);
        }

        public IEnumerator Exit()
        {
            bottomUIAnimator.FadeOut();
            yield return new WaitUntil(() => bottomUIAnimator.isPlaying.Value == false);
            bottomUIAnimator.gameObject.SetActive(false);
        }

        public void SelectedCount(int value)
        {
            saleNumber.text = MessageBuilder.GetCountMessage(value, listControl.tankTableControl.selectedMax);
            // The total is recomputed from the whole selected list on each count change, so
            // deselection needs no separate path.
            int coinValue = listControl.tankTableControl.selectedList.Sum(tank => tank.price);
            coinNumber.text = coinValue.ToString("#,0");
        }

        void OnSelect(TankIconControl icon)
        {
            // Only a new pick is checked against the maximum; tapping an already selected tank
            // always goes through to SelectIcon.
            if (!icon.Selected)
            {
                var selectedList = listControl.tankTableControl.selectedList;
                var coinCount = selectedList.Sum(tank => tank.price);
                coinCount += icon.tank.price;
                //所持金額
                coinCount += PlayerStatus.current.coinCount;
                if (coinCount > DBaccessor.DB.Instance.ItemInfo.max(10000u))
                {
                    //title
                    var okMsg = Message.MessageManager.Instance.GetMessage(10053);
                    //msg
                    var overMsg = Message.MessageManager.Instance.GetMessage(17933);
                    HeaderControl.ShowAlertDialog(okMsg, overMsg);
                    return;
                }

            }
            listControl.tankTableControl.SelectIcon(icon);
        }

        private void ShowSaleConfirm()
        {
            // An empty selection goes back instead of opening the dialog.
            if (listControl.tankTableControl.selectedList.Count > 0)
            {
                var tankList = listControl.tankTableControl.selectedList;
                //枚
                confirmSale.text = MessageBuilder.GetMessage(9912, tankList.Count());
                confirmCoin.text = tankList.Sum(tank => tank.price).ToString("#,0");
                // The warning shows when any selected tank's level is at or above the threshold
                // read from common key-value data.
                rarityAlert.gameObject.SetActive(listControl.tankTableControl.selectedList.Any(a => a.level >= DBaccessor.DB.Instance.CommonKeyValue.IntValue(42001)));

                confirmDialog.Show();
            }
            else
            {
                //メニュー画面へ戻る
                HeaderControl.OnBack();
            }
        }


        private void OnSaleConfirm()
        {
            // The selected tank objects themselves are sent, not their ids as in the card sale.
            StartCoroutine(ApiControl.TankSale(listControl.tankTableControl.selectedList.ToArray(), res =>
            {
                // SetResultSale runs first, while the selected list still holds the sold tanks.
                SetResultSale();
                listControl.tankTableControl.OnClear();
                listControl.tankTableControl.OnLayout();
                resultDialog.Show();
            }));
        }

        private void SetResultSale()
        {
            //獲得合計　入手したコインレア金の合計
            int coinValue = listControl.tankTableControl.selectedList.Sum(tank => tank.price);
            saleResult.text = coinValue.ToString("#,0");
        }

        void OnCancel()
        {
            // Each selected tank's flag and selection number are reset here before OnClear, and
            // then the screen goes back.
            listControl.tankTableControl.selectedList.ForEach(card =>
            {
                card.isSelected = false;
                card.selectNumber = 0;
            });
            listControl.tankTableControl.OnClear();
            HeaderControl.OnBack();
        }

    }

}
