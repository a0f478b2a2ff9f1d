/*
 * Shows the tank list as the default tank view. Enter hides the card table, enables the switch
 * button and opens a tank's detail on both tap and long-press. The lock and sale buttons each
 * start a switch of the list mode and push a back handler that switches the mode back to
 * TankLevelUp, so going back from either one returns here.
 */
using System.Collections;
using UnityEngine;

namespace Tiger.OutGame.CardAndTank
{
    public class StateTankLevelUp : MonoBehaviour, StateBase
    {
        public ListControl listControl;
        [Header("BottomBtnSet")]
        public CompositeAnimatorGroup animator;
        public ButtonAdapter lockButton;
        public ButtonAdapter saleButton;

        void Awake()
        {
            lockButton.onClick.AddListener(OnTankLcok);
            saleButton.onClick.AddListener(OnTankSale);
        }

        public IEnumerator Enter()
        {
            listControl.cardTableControl.gameObject.SetActive(false);

            //画面遷移
            listControl.tankTableControl.gameObject.SetActive(true);
            listControl.tankTableControl.switchButton.gameObject.SetActive(true);
            // Unlike the lock and sale states, this state leaves the switch button usable, so the
            // player can move to the card list.
            listControl.tankTableControl.switchButton.interactable = true;
            listControl.tankTableControl.onHold.RemoveAllListeners();
            listControl.tankTableControl.onHold.AddListener(listControl.OnTankDetail);
            listControl.tankTableControl.onSelect.RemoveAllListeners();
            listControl.tankTableControl.onSelect.AddListener(listControl.OnTankDetail);
            listControl.tankTableControl.OnLayout();
            listControl.tankTableControl.title.text = MessageBuilder.GetMessage(9896);//戦車リスト
            listControl.tankTableControl.NoDataText = MessageBuilder.GetMessage(9901);//戦車がいません。

            this.animator.gameObject.SetActive(true);
            this.animator.FadeIn();
            yield return new WaitUntil(() => this.animator.isPlaying.Value == false);
        }


        public IEnumerator Exit()
        {
            animator.FadeOut();
            yield return new WaitUntil(() => this.animator.isPlaying.Value == false);
            animator.gameObject.SetActive(false);
        }

        void OnTankLcok()
        {
            // The mode change is started as a coroutine and the back handler is pushed right
            // after, without waiting for the change to finish.
            StartCoroutine(listControl.SetMode(ListControl.ListMode.TankLcok));
            HeaderControl.PushState(() => StartCoroutine(listControl.SetMode(ListControl.ListMode.TankLevelUp)));
        }

        void OnTankSale()
        {
            StartCoroutine(listControl.SetMode(ListControl.ListMode.TankSale));
            HeaderControl.PushState(() => StartCoroutine(listControl.SetMode(ListControl.ListMode.TankLevelUp)));
        }
    }
}
