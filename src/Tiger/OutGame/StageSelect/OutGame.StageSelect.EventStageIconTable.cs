/*
 * Lists event chapters as expandable banners with their stages as children, and keeps the detail
 * panel in step with the chosen chapter. SetChapter filters and sorts the record's chapters,
 * builds the icons and focuses the requested one. Opening an unlocked banner sets the battle mode,
 * updates the panel and toggles its stages. Unlocking goes through OnUnlock, which shows either a
 * confirmation or a shop dialog depending on the ticket count; confirming runs Unlock, which calls
 * the server and rebinds the icon held in _select.
 */
using DBaccessor;
using System;
using System.Collections;
using System.Collections.Generic;
using Caltenex.WebNetwork;
using Tiger.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame.StageSelect
{
    public class EventStageIconTable : GenericDropdownControl<EventIconControl, EventChapter, StageIconControl, Stage>
    {
        [SerializeField] private EventPanelControl _panel = null;

        [Header("Unlock Dialog")]
        [SerializeField] private DialogControl _unlockDialog = null;
        [SerializeField] private Text _unlockBeforeNum = null;
        [SerializeField] private Text _unlockAfterNum = null;

        [Header("Unlock Shop Dialog")]
        [SerializeField] private DialogControl _unlockShopDialog = null;
        [SerializeField] private Text _shopBeforeNum = null;
        [SerializeField] private Text _shopAfterNum = null;

        private EventIconControl _select = null;

        /// <summary>
        /// The confirm callbacks are registered once here; the unlock dialog's callback acts on
        /// whatever _select holds when it fires.
        /// </summary>
        private void Start()
        {
            onOpen.AddListener(OnSelectParent);

            if (_unlockShopDialog != null)
            {
                _unlockShopDialog.OnNext(ToShop);
            }
            if (_unlockDialog != null)
            {
                _unlockDialog.OnNext(() => { StartCoroutine(Unlock()); });
            }
        }

        public void SetChapter(uint event_id)
        {
            dataList = StageSelectRecord.current.EventChapterList;
            // Drops chapters that have no stages unless they are locked, then orders the rest by
            // state and priority as EventChapter.Sort defines.
            dataList = dataList.FindAll(EventChapter.Fillter);
            dataList.Sort(EventChapter.Sort);

            SetScroll();

            if (dataList.Count > 0)
            {
                // An unknown event_id falls back to the first chapter after sorting.
                var data = dataList.Find((EventChapter a) => { return a.EventId == event_id; });
                if (data == null)
                {
                    data = dataList[0];
                }
                _panel.SetData(data);
                var icon = iconList.Find((EventIconControl a) => { return a.Data == data; });
                layout.Focus(icon.Rect);

                // Opens the stages only if none are open, since OnSelectParent toggles and would
                // close a chapter that is already open.
                if (icon.ChildrenIcon.Count == 0)
                {
                    OnSelectParent(icon);
                }
            }
        }

        private void OnSelectParent(EventIconControl icon)
        {
            var data = icon.Data;
            // A locked chapter does nothing when its banner is tapped.
            if (data.IsLock == false)
            {
                BattleMode.Instance.SetModeInfo(1u, data.EventId, -1);
                _panel.SetData(data);

                OpenChildren(icon);
                _select = icon;
            }
        }

        public void SetActive(bool value)
        {
            if (_panel != null)
            {
                _panel.gameObject.SetActive(value);
            }
            gameObject.SetActive(value);
        }

        public void OnUnlock(EventIconControl unlock)
        {
            // With too few tickets the shop dialog opens and _select is left unchanged. Otherwise
            // the chosen icon is stored for Unlock, and the dialog shows the before and after
            // counts; 5 tickets at cost 2 show 5 and 3.
            if (StageSelectRecord.UnlockTicketCount < UnlockCost())
            {
                GameControl.SetBlockObject(_unlockShopDialog.gameObject);

                _shopBeforeNum.text = StageSelectRecord.UnlockTicketCount.ToString("#,0");
                _shopAfterNum.text = Message.MessageManager.Instance.GetMessage(18917);

                _unlockShopDialog.titleText.text = Message.MessageManager.Instance.GetMessage(18915);
                _unlockShopDialog.messageText.text = Message.MessageManager.Instance.GetMessage(18916, UnlockCost(), UnlockTime());
                _unlockShopDialog.Show();
            }
            else
            {
                _select = unlock;

                _unlockBeforeNum.text = StageSelectRecord.UnlockTicketCount.ToString("#,0");
                _unlockAfterNum.text = (StageSelectRecord.UnlockTicketCount - UnlockCost()).ToString("#,0");

                GameControl.SetBlockObject(_unlockDialog.gameObject);
                _unlockDialog.titleText.text = Message.MessageManager.Instance.GetMessage(18913);
                _unlockDialog.messageText.text = Message.MessageManager.Instance.GetMessage(18914, UnlockCost(), UnlockTime());
                _unlockDialog.Show();
            }
        }

        private int UnlockCost()
        {
            return DB.Instance.CommonKeyValue.value_int(36003);
        }

        private int UnlockTime()
        {
            // Integer division by 60, so a stored 150 gives 2.
            return DB.Instance.CommonKeyValue.value_int(36004) / 60;
        }

        private void ToShop()
        {
            // The pushed header state's callback returns to the stage select scene, so leaving the
            // shop comes back here.
            HeaderControl.PushState(() => { GameControl.GotoScene("StageSelect_002", true, true, false, HeaderControl.StaminaType.Stamina, 10000, 0u); });
            GameControl.GotoScene("Shop", true, true, false, HeaderControl.StaminaType.Stamina, 10003, 15082u, true);
        }

        private IEnumerator Unlock()
        {
            // After the server call, the chapter is read again from the record and rebound, which
            // refreshes the lock, new badge and remaining time on the icon.
            yield return ApiControl.ChapterUnlockLimited(_select.Data.EventId);
            var data = StageSelectRecord.current.GetEventChapter(_select.Data.EventId);
            _select.SetData(data);
        }
    }
}
