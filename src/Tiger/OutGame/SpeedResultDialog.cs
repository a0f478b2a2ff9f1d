/*
 * Runs a battle result dialog in two phases. ShowResult stores the before and after records, fills
 * the exp bar, drop icons, card list and optional event panel, and locks the confirm button, the
 * back action and the drop icons before showing the dialog. Opening the dialog starts StartEffect.
 * It plays the exp bar, then the rank-up effect, then one card dialog for each card at or above a
 * rarity threshold, each waiting for the previous one to close. Only after all of that does it
 * unlock the buttons. ShowResult must fill the fields before the dialog opens, since the coroutine
 * reads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DBaccessor;
using Message;

namespace Tiger.OutGame
{
    /// <summary>
    /// Speed戦闘結果ダイアログクラス
    /// </summary>
    public class SpeedResultDialog : StageSelectDialogBase
    {
        [Header("Player Result")]
        [SerializeField] private ResultPlayerExpBar _expBar = null;
        [SerializeField] private PlayerRankUpEffectControl _rankUpEffect = null;
        
        [Header("Drop")]
        [SerializeField] private RewardIconTable _dropIcons = null;

        [Header("GetCard Dialog")]
        [SerializeField] private GetCardDialog _getCardDialog = null;

        [Header("Event Result")]
        [SerializeField] private RectTransform _eventResultContent = null;
        [SerializeField] private Image _eventBanner = null;
        [SerializeField] private Text _eventBonusText = null;
        [SerializeField] private Text _stageClearPointText = null;
        [SerializeField] private Text _dropPointText = null;
        [SerializeField] private Text _sumPointText = null;
        [SerializeField] private Text _possessPointText = null;
        [SerializeField] private Text _cumulativePointText = null;

        /// <summary>
        /// Set by ShowResult and read later by StartPlayerResult for the rank-up effect, so they
        /// must be filled before the dialog opens.
        /// </summary>
        private ResultRecord _beforeData;
        private ResultRecord _afterData;
        /// <summary>
        /// Reset to false by each ShowResult. It becomes true through the rank-up callback, or
        /// directly when there is no rank-up effect, which releases the final wait in
        /// StartPlayerResult.
        /// </summary>
        private bool _finishPlayerResult;
        private Card[] _cards;
        /// <summary>
        /// Optional handler for drop icon taps; OnIcon skips the call when it is null.
        /// </summary>
        private Action<Reward> _onIconEvent;
        
        /// <summary>
        /// Hooks the dialog's open event to start the effect sequence and its close event to give
        /// back the back action that SetButtonInteractable(false) took away; with no dialog at
        /// Start, neither is hooked.
        /// </summary>
        private void Start()
        {
            if (_dialog != null)
            {
                _dialog.onOpen.AddListener((dlg) =>
                {
                    StartCoroutine(StartEffect());
                });

                _dialog.onClose.AddListener((dlg) =>
                {
                    HeaderControl.SetEnableOnBack(true);
                });
            }
        }
        
        /// <summary>
        /// 結果表示
        /// </summary>
        /// <param name="before"></param>
        /// <param name="after"></param>
        /// <param name="rewards"></param>
        /// <param name="cards"></param>
        public void ShowResult(ResultRecord before, ResultRecord after, Reward[] rewards, Card[] cards, ResultData.EventResultData eventResult = null)
        {
            _beforeData = before;
            _afterData = after;
            _finishPlayerResult = false;

            SetPlayerResult(before, after);
            SetDropResult(rewards);
            SetCardResult(cards);
            SetEventResult(eventResult);
            // Locks input until StartEffect finishes; the icons are already set up by
            // SetDropResult above, so their buttons get locked too.
            SetButtonInteractable(false);

            if (_dialog != null)
            {
                _dialog.Show();
            }
        }

        /// <summary>
        /// アイコンが押された時のイベント設定
        /// </summary>
        public void SetOnIconEvent(Action<Reward> action)
        {
            _onIconEvent = action;
        }

        /// <summary>
        /// プレイヤー戦績をセットする
        /// </summary>
        /// <param name="before"></param>
        /// <param name="after"></param>
        private void SetPlayerResult(ResultRecord before, ResultRecord after)
        {
            if (_expBar != null)
            {
                _expBar.Init(_dialog.gameObject, before, after);
            }
        }
        private void SetDropResult(Reward[] rewards)
        {
            // With no rewards every icon of the table is hidden, so none of an earlier result stays.
            _dropIcons.SetData(rewards ?? new Reward[0]);
            if (!rewards.IsNullOrEmpty())
            {
                _dropIcons.ActiveIcons.ForEach((icon) =>
                {
                    if (icon.Button != null)
                    {
                        // Clearing first keeps a reused icon from calling OnIcon once per earlier
                        // ShowResult.
                        icon.Button.onClick.RemoveAllListeners();
                        icon.Button.onClick.AddListener(() => OnIcon(icon.Reward));
                    }
                });
            }
        }

        /// <summary>
        /// Only stored here; the cards are shown one by one by StartCardEffect once the dialog
        /// opens.
        /// </summary>
        private void SetCardResult(Card[] cards)
        {
            _cards = cards;
        }

        private void SetEventResult(ResultData.EventResultData eventResult)
        {
            if(_eventResultContent != null)
            {
                // A null event result hides the whole event panel and leaves its texts as they
                // were.
                bool active = eventResult != null;
                _eventResultContent.gameObject.SetActive(active);
                if (active)
                {
                    ApplyEventResult(eventResult);
                }
            }
        }

        private void ApplyEventResult(ResultData.EventResultData eventResult)
        {
            uint eventId = 0;
            int eventIndex = 0;
            // The banner is loaded only when BattleMode reports info for mode 1u and the returned
            // event id resolves to a chapter; the point texts below are filled either way.
            if (Tiger.Common.BattleMode.Instance.GetModeInfo(1u, ref eventId, ref eventIndex))
            {
                EventChapter ec = StageSelectRecord.current.GetEventChapter(eventId);
                if (ec != null && _eventBanner != null)
                {
                    ImageCache.SubscribeToImage(_eventBanner, ec.info.resultBanner);
                }
            }

            if (_eventBonusText != null)
            {
                _eventBonusText.gameObject.SetActive(eventResult.IsCampaign);
            }
            if (_stageClearPointText != null)
            {
                _stageClearPointText.text = MessageManager.Instance.GetMessage(15146, eventResult.StagePoint);
            }
            if (_dropPointText != null)
            {
                _dropPointText.text = MessageManager.Instance.GetMessage(15146, eventResult.DropPoint);
            }
            if (_sumPointText != null)
            {
                _sumPointText.text = MessageManager.Instance.GetMessage(15146, eventResult.TotalPoint);
            }
            if (_possessPointText != null)
            {
                _possessPointText.text = MessageManager.Instance.GetMessage(15146, eventResult.CurrentPoint);
            }
            if (_cumulativePointText != null)
            {
                _cumulativePointText.text = MessageManager.Instance.GetMessage(15146, eventResult.CumulativePoint);
            }
        }

        private IEnumerator StartEffect()
        {
            yield return StartPlayerResult();

            // カードエフェクト
            yield return StartCardEffect();
            // Reached only after every card dialog has closed, so input stays locked through the
            // whole sequence.
            SetButtonInteractable(true);
        }

        private IEnumerator StartPlayerResult()
        {
            if (_expBar != null)
            {
                yield return new WaitForSeconds(0.5f);
                // The bar's own coroutine runs separately; the WaitUntil below, not this call,
                // holds this sequence until the bar reports it has finished.
                StartCoroutine(_expBar.Update());
                Sound.SoundManager.PlaySE(SOUNDSE.Defs.SE_1033);

                yield return new WaitUntil(() => { return _expBar.IsFinished; });
            }

            // Without a rank-up effect the finish flag is set here, so the wait below does not
            // block the card effects and buttons.
            if (_rankUpEffect != null)
            {
                // The effect gets both ranks and calls back when done; that callback is what ends
                // the wait at the end of this method.
                _rankUpEffect.Show(_beforeData.PlayerRank, _afterData.PlayerRank, () =>
                {
                    _finishPlayerResult = true;
                });
            }
            else
            {
                _finishPlayerResult = true;
            }

            yield return new WaitUntil(() => { return _finishPlayerResult; });
        }

        private IEnumerator StartCardEffect()
        {
            // Cards with Rarity below this configured value are skipped without a dialog; e.g.
            // with a value of 3, a card of rarity 2 is skipped and one of rarity 3 is shown.
            int minShowProductionRarity = DB.Instance.CommonKeyValue.IntValue(12006);
            if (!_cards.IsNullOrEmpty())
            {
                for (int i = 0; i < _cards.Length; ++i)
                {
                    Card card = new Card(_cards[i]);
                    if(card.Rarity < minShowProductionRarity)
                    {
                        continue;
                    }

                    _getCardDialog.Show(card);
                    // Waiting for the close keeps only one card dialog open at a time, in array
                    // order.
                    yield return _getCardDialog.WaitOnClose();
                }
            }
        }

        /// <summary>
        /// Toggles the back action, the confirm button and every current drop icon button together,
        /// so they lock and unlock as one.
        /// </summary>
        private void SetButtonInteractable(bool isActive)
        {
            HeaderControl.SetEnableOnBack(isActive);
            if (_dialog.confirmButton != null)
            {
                _dialog.confirmButton.interactable = isActive;
            }
            if (_dropIcons != null && !_dropIcons.ActiveIcons.IsNullOrEmpty())
            {
                _dropIcons.ActiveIcons.ForEach((icon) =>
                {
                    if (icon.Button != null)
                    {
                        icon.Button.interactable = isActive;
                    }
                });
            }
        }

        private void OnIcon(Reward reward)
        {
            if(_onIconEvent != null)
            {
                _onIconEvent(reward);
            }
        }
    }
}
