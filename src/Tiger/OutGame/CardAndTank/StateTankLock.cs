/*
 * Edits tank lock flags and saves them in one request. Each tap flips the tank's flag and icon at
 * once, and lockData records which tanks now differ from their state on entry. Save sends those
 * tanks to the server after a confirmation and then leaves. Back and home ask before discarding,
 * and discarding flips each recorded tank again to restore it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Caltenex;
using UniRx;
using UnityEngine;

namespace Tiger.OutGame.CardAndTank
{
    public class StateTankLock : MonoBehaviour, StateBase
    {
        public ListControl listControl;
        [Header("SaveUISet")]
        public CompositeAnimatorGroup animator;
        public ButtonAdapter saveButton;
        /// <summary>
        /// Holds the tanks whose lock flag has been flipped an odd number of times since Enter; a
        /// second tap removes a tank, because its flag is back where it started.
        /// </summary>
        List<Tank> lockData = new List<Tank>();

        void Awake()
        {
            saveButton.onClick.AddListener(OnSave);
        }

        public IEnumerator Enter()
        {
            lockData.Clear();
            saveButton.interactable = false;

            // Back and home handlers are pushed on entry, so both go through OnCancel while
            // changes are pending.
            PushState();
            PushHome();

            listControl.tankTableControl.gameObject.SetActive(true);
            listControl.tankTableControl.switchButton.gameObject.SetActive(true);
            listControl.tankTableControl.switchButton.interactable = false;
            listControl.tankTableControl.onHold.RemoveAllListeners();
            listControl.tankTableControl.onSelect.RemoveAllListeners();
            listControl.tankTableControl.onSelect.AddListener(OnTankLock);
            listControl.tankTableControl.OnLayout();
            listControl.tankTableControl.title.text = MessageBuilder.GetMessage(9898);//戦車をロック
            listControl.tankTableControl.NoDataText = MessageBuilder.GetMessage(9903);//戦車がいません。

            listControl.cardTableControl.gameObject.SetActive(false);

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

        private void OnTankLock(TankIconControl icon)
        {
            icon.tank.isLock = !icon.tank.isLock;
            icon.IsLocked = !icon.IsLocked;
            // Matching is by reference: tapping tank A twice adds it and then removes it, which
            // leaves Save disabled if nothing else changed.
            var lockDataTank = lockData.Find(a => a == icon.tank);
            if (lockDataTank == null)
            {
                lockData.Add(icon.tank);
            }
            else
            {
                lockData.Remove(icon.tank);
            }

            saveButton.interactable = lockData.Count > 0;
        }

        private void OnSave()
        {
            // With no changes there is nothing to send, so both handlers are popped and the screen
            // goes back directly.
            if (lockData.Count == 0)
            {
                HeaderControl.PopState();
                HeaderControl.PopHome();
                HeaderControl.OnBack();
                return;
            }

            //ロック/解除を確定しますか？
            var okMsg = Message.MessageManager.Instance.GetMessage(10132);
            //ロック状態を更新します。よろしいですか？
            var overMsg = Message.MessageManager.Instance.GetMessage(10131);
            HeaderControl.ShowConfirmDialog(okMsg, overMsg, "OK", "キャンセル",
                () =>
                {
                    StartCoroutine(SaveAndBack());
                });
        }

        // The screen is left once the server has the new lock states.
        private IEnumerator SaveAndBack()
        {
            // The handlers are popped and the screen left only after the TankState request
            // coroutine finishes.
            yield return ApiControl.TankState(lockData.ToArray());
            HeaderControl.PopState();
            HeaderControl.PopHome();
            HeaderControl.OnBack();
        }

        private void PushState()
        {
            // If the player declines the discard dialog, its cancel callback calls PushState
            // again, so back keeps asking while changes remain; confirming pops the home handler
            // before going back.
            HeaderControl.PushState(() => OnCancel(() => { HeaderControl.PopHome(); HeaderControl.OnBack(); }, PushState));
        }

        private void PushHome()
        {
            // Home runs HeaderControl.OnHome after the same discard check and pushes itself again
            // if the dialog is declined.
            HeaderControl.PushHome(() => OnCancel(HeaderControl.OnHome, PushHome));
        }

        private void OnCancel(Action action, Action cancel)
        {
            if (lockData.Count == 0)
            {
                action();
                return;
            }
            //キャンセルしますか？ text1
            //確認メッセージ text2
            var okMsg = Message.MessageManager.Instance.GetMessage(10134);
            //編集を中止すると変更内容は破棄されます。本当にキャンセルしますか？
            var overMsg = Message.MessageManager.Instance.GetMessage(10133);
            HeaderControl.ShowConfirmDialog(okMsg, overMsg, "OK", "キャンセル", () => Cancel(action), cancel);
        }

        private void Cancel(Action action)
        {
            // Flipping each recorded tank once restores its original flag, since each one is in
            // lockData only after a net single flip; the icons are then set from the tanks' flags
            // rather than toggled.
            lockData.ForEach(tank => tank.isLock = !tank.isLock);
            listControl.tankTableControl.iconList.ForEach(icon =>
            {
                if (icon.tank != null)
                {
                    icon.IsLocked = icon.tank.isLock;
                }
            });
            lockData.Clear();
            action();
        }
    }
}
