/*
 * Shows the result of a gasha draw from cards and costumes already held in PlayerStatus and
 * GashaControl, and lets the player draw again. Start wires up every button and dialog, picks the
 * tutorial or normal layout, calls ShowResult, and starts HederHide, which waits for loading to
 * end before setting the header and viewport. A normal draw runs OnGasha, then the confirm
 * dialog's close event, OnGashaConfirm and ApiControl.GashaPurchase. Its callback OnGashaPurchase
 * stores the costume list and the card-full flag in GashaControl, then moves to the GashaCut
 * scene. In the tutorial, the retry dialog calls the tutorial draw API instead, and the confirm
 * button binds the first result card and returns Home.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Tiger.Common;
using Caltenex.WebNetwork;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;


namespace Tiger.OutGame
{
    public class GashaResultControl : MonoBehaviour
    {
        /// <summary>
        /// Faded out while the single-card display is open and faded back in when it closes.
        /// </summary>
        public CompositeAnimatorGroup animator;
        /// <summary>
        /// Template copied once per result card under cardIconStage; Start hides the template
        /// itself so only the copies show.
        /// </summary>
        public CardIconControl cardIcon;
        public Transform cardIconStage;
        public Graphic costumeTitle;
        /// <summary>
        /// Template copied once per shown costume under costumeIconStage, hidden in Start like
        /// cardIcon.
        /// </summary>
        public CardCostumeControl costumeIcon;
        public Transform costumeIconStage;
        /// <summary>
        /// Stretched to fill its parent by HederHide once loading has finished.
        /// </summary>
        public RectTransform viewport;

        [Header("Gasha Confirm")]
        public ButtonAdapter gashaButton;
        public ItemIconControl gashaButtonItem;
        public GameObject gashaLimitTextObj;
        public Text gashaLimitText;
        public DialogControl gashaConfirmDialog;
        /// <summary>
        /// Receives the current gasha button in OnGasha before the confirm dialog opens, so the
        /// dialog's cost and balance texts match that button.
        /// </summary>
        public GashaShopControl gashaConfirmContent;

        [Header("GashaInfo")]
        [SerializeField]
        private ButtonAdapter gashaInfoButton;
        [SerializeField]
        private BookmarkControl gashaInfoDialog;

        [Header("Gasha Legal")]
        public ButtonAdapter legalButton;
        [SerializeField]
        DialogControl _legal;
        [SerializeField]
        RegexHypertext _legalText;

        [Header("CardDisplay")]
        [SerializeField]
        private SimpleCardDisplay cardDisplay;
        [Header("CardFullDialog")]
        [SerializeField]
        private DialogControl cardFullDialog;

        [Header("Tutorial Gasha")]
        [SerializeField]
        private ButtonAdapter tutorialGashaConfirmButton;
        [SerializeField]
        private DialogControl tutorialGashaRetryDialog;
        [SerializeField]
        private ButtonAdapter tutorialGashaRetryButton;
        [SerializeField]
        private ButtonAdapter tutorialBackButton;

        /// <summary>
        /// Costume type value that marks a hair costume, read in Start. ShowResult and
        /// IsDefaultHair compare costume_type against it, so it has to be loaded before ShowResult
        /// runs.
        /// </summary>
        private int costume_type_hair = 0;



        // Start is called before the first frame update
        void Start()
        {
            // The time scale is set back to 1 so animations and timed waits on this screen run at
            // normal speed.
            Time.timeScale = 1.0f;

            HeaderControl.StartMissionPopup();

            // This read must come before ShowResult further down, which picks the hair or body
            // table using this value.
            costume_type_hair = DBaccessor.DB.Instance.CommonKeyValue.get_value_int((uint)DBaccessor.CommonKeyValueID.CostumeMaskDenominatorHair);
            gashaButton.onClick.AddListener(OnGasha);
            // The confirm dialog reports the player's choice only when it closes, so
            // OnGashaConfirm reads dlg.result there.
            gashaConfirmDialog.onClose.AddListener(OnGashaConfirm);

            legalButton.onClick.AddListener(OnLegal);
            // When the bookmark is missing, the empty string is formatted into the legal message
            // in place of the URL.
            string tokutei_url = string.Empty;
            Bookmark bookmark = BookmarkManager.GetBookmark((uint)Common.BookmarkType.ScoutPromotion);
            if (bookmark != null)
            {
                tokutei_url = bookmark.url;
            }
            _legal.titleText.text = Message.MessageManager.Instance.GetMessage(19944);
            _legalText.text = Message.MessageManager.Instance.GetMessage(19945, tokutei_url);
            // Text matching the pattern becomes a blue clickable link, and a click calls
            // OnLegalOperation; raycastTarget must be on for the text to receive clicks.
            _legalText.SetClickableByRegex("こちら", Color.blue, OnLegalOperation);
            _legalText.raycastTarget = true;

            if (cardIcon != null) cardIcon.gameObject.SetActive(false);
            if (costumeIcon != null) costumeIcon.gameObject.SetActive(false);
            if (gashaInfoButton != null) gashaInfoButton.gameObject.SetActive(false);
            if (gashaInfoDialog != null) gashaInfoDialog.gameObject.SetActive(false);

            if (tutorialBackButton != null) tutorialBackButton.gameObject.SetActive(false);

            if (gashaLimitTextObj != null) gashaLimitTextObj.SetActive(false);

            // Tutorial layout: the header is disabled, the normal draw button and its cost item
            // are hidden, and the tutorial confirm and retry buttons are shown. Retry reuses
            // OnGasha, which opens the retry dialog in tutorial mode.
            if (LocalSaveData.Instance.IsTutorial() == true)
            {
                HeaderControl.SetEnable(false, false, false);
                if (tutorialGashaConfirmButton != null) { tutorialGashaConfirmButton.gameObject.SetActive(true); }
                gashaButton.gameObject.SetActive(false);
                if (gashaButtonItem.itemIcon != null) { gashaButtonItem.itemIcon.gameObject.SetActive(false); }
                if (gashaButtonItem.miniIcon != null) { gashaButtonItem.miniIcon.gameObject.SetActive(false); }
                if (gashaButtonItem.itemNumber != null) { gashaButtonItem.itemNumber.gameObject.SetActive(false); }
                if (tutorialGashaConfirmButton != null)
                {
                    tutorialGashaConfirmButton.gameObject.SetActive(true);
                    tutorialGashaConfirmButton.onClick.AddListener(OnTutorialGashaConfirmButton);
                }
                if (tutorialGashaRetryButton != null)
                {
                    tutorialGashaRetryButton.gameObject.SetActive(true);
                    tutorialGashaRetryButton.onClick.AddListener(OnGasha);
                }
                if (tutorialBackButton != null)
                {
                    // The back button is only made visible while the card display is open in the
                    // tutorial, and it closes that display.
                    tutorialBackButton.onClick.AddListener(CloseSimpleCardDisplay);
                }

                // The rate info button is set up only on the tutorial path.
                GashaInfoButtonSetup();
            }
            else
            {
                HeaderControl.SetEnable(true, true, true);
                if (tutorialGashaConfirmButton != null) { tutorialGashaConfirmButton.gameObject.SetActive(false); }
                if (tutorialGashaRetryButton != null) { tutorialGashaRetryButton.gameObject.SetActive(false); }

                // The stored button is replaced by its match in the current gasha list. When no
                // match is found it becomes null and the draw button stays hidden.
                PlayerStatus.current.currentGashaButton = GetCurrentGashaButton();
                var enable = PlayerStatus.current.currentGashaButton != null;
                gashaButton.gameObject.SetActive(enable);
                if (enable)
                {
                    var button = PlayerStatus.current.currentGashaButton;
                    gashaButtonItem.item = button.cost_item;
                    // Costs in the PAID item group skip the balance check, so the button stays
                    // enabled and the confirm dialog handles a short balance. Any other cost needs
                    // Item.IsEnough. A remain_times of exactly 0 disables the button, and any
                    // other value, negative included, leaves it enabled.
                    gashaButton.interactable = ((gashaButtonItem.item.item_group == (uint)DBaccessor.ItemGroup.PAID) || Item.IsEnough(gashaButtonItem.item)) && button.data.remain_times != 0;
                    if (gashaButton.text != null)
                    {
                        // Paid cash point costs get one label message and every other cost type
                        // gets the other.
                        gashaButton.text = Message.MessageManager.Instance.GetMessage(button.cost_type == Gasha.Button.CostType.PaidCashPoint ? 14872u : 14873u);
                    }

                    if (gashaLimitText != null && gashaLimitTextObj != null)
                    {
                        string labelTxt = string.Empty;
                        // Builds the limit label: a limit message, which takes max_times as an
                        // argument for the normal text type, then the remaining count on a new
                        // line when remain_times is 0 or more and flagged visible. Example: a
                        // limited button with 3 visible remaining gives two lines, while no limit
                        // and remain_times -1 gives an empty, hidden label.
                        var limited = button != null && button.data.limit_type != (uint)DBaccessor.GashaLimitType.None;
                        if (limited == true)
                        {
                            if (DBaccessor.DB.Instance.GashaLimitType.get_text_type(button.data.limit_type) == (uint)DBaccessor.GashaLimitTextType.Normal)
                            {//通常ガシャ
                                labelTxt = Message.MessageManager.Instance.GetMessage(DBaccessor.DB.Instance.GashaLimitType.get_message_id(button.data.limit_type), button.data.max_times);
                            }
                            else
                            {//特別なメッセージのガシャ
                                labelTxt = Message.MessageManager.Instance.GetMessage(DBaccessor.DB.Instance.GashaLimitType.get_message_id(button.data.limit_type));
                            }
                        }
                        var isVisibleRemainTimes = button != null && button.data.remain_times >= 0 && button.data.is_visible_remain_times;
                        if (isVisibleRemainTimes == true)
                        {
                            if (limited == true) labelTxt += '\n';
                            labelTxt += Message.MessageManager.Instance.GetMessage(18494, button.data.remain_times);
                        }
                        gashaLimitText.text = labelTxt;
                        gashaLimitTextObj.SetActive(limited || isVisibleRemainTimes);
                    }
                }
            }

            // Uses the cards already stored in PlayerStatus.current.resultCardList; this screen
            // makes no draw request to fill it.
            ShowResult(PlayerStatus.current.resultCardList);

            StartCoroutine(HederHide());

            // cardFull is set by OnGashaPurchase when the server's replace list held more cards
            // than were inserted.
            if (GashaControl.cardFull == true && cardFullDialog != null)
            {
                cardFullDialog.Show();
            }
        }

        /// <summary>
        /// Shows the rate info button only when both references exist and the current category is
        /// in gashaList. The bookmark is set once here, and a click opens the dialog unless input
        /// is blocked or the dialog is already active.
        /// </summary>
        void GashaInfoButtonSetup()
        {
            if ((gashaInfoButton == null) || (gashaInfoDialog == null))
            {
                return;
            }

            var gasha_data = PlayerStatus.current.gashaList.Find(a => (a.gasha_id == PlayerStatus.current.gashaCategoryId));
            if (gasha_data == null)
            {
                return;
            }

            gashaInfoDialog.SetBookmark(gasha_data.rateBookmark);
            gashaInfoButton.gameObject.SetActive(true);
            gashaInfoButton.onClick.AddListener(() =>
            {
                if (GameControl.IsBlocked() == false)
                {
                    if (gashaInfoDialog != null && gashaInfoDialog.isActiveAndEnabled == false)
                    {
                        gashaInfoDialog.ShowDialog();
                    }
                }
            });
        }

        /// <summary>
        /// Runs once from Start and polls every frame until GameControl stops loading. It then
        /// applies the header state for tutorial or normal mode again and sets the viewport anchors
        /// from (0,0) to (1,1) so it fills its parent.
        /// </summary>
        IEnumerator HederHide()
        {
            while (GameControl.IsLoading() == true)
            {
                yield return null;
            }

            if (LocalSaveData.Instance.IsTutorial() == true)
            {
                HeaderControl.SetEnable(false, false, false);
            }
            else
            {
                HeaderControl.SetEnable(true, true, true);
            }

            if (viewport != null)
            {
                viewport.anchorMin = Vector2.zero;
                viewport.anchorMax = Vector2.one;
            }
        }


        /// <summary>
        /// Matches the PushState in OnCardDetail, so the header's close callback is removed when
        /// this screen goes away.
        /// </summary>
        private void OnDestroy()
        {
            HeaderControl.RemoveState(CloseSimpleCardDisplay);
        }


        /// <summary>
        /// Looks up the stored current button again: first the gasha whose data.gasha_id equals
        /// gashaCategoryId, then its button with the same button_id. Returns null if the list is
        /// null or empty, if no button is stored, or if either lookup fails.
        /// </summary>
        Gasha.Button GetCurrentGashaButton()
        {
            if (PlayerStatus.current.gashaList.IsNullOrEmpty() == true || PlayerStatus.current.currentGashaButton == null)
            {
                return null;
            }
            var gasha = PlayerStatus.current.gashaList.Find(gasha => gasha.data.gasha_id == PlayerStatus.current.gashaCategoryId);
            if (gasha == null)
            {
                return null;
            }
            return gasha.button.Find(a => a.data.button_id == PlayerStatus.current.currentGashaButton.button_id);
        }


        /// <summary>
        /// A click and a pointer hold on the icon's child Button both open the detail view;
        /// OnCardDetail ignores the second call while the display is already active.
        /// </summary>
        void SetButton(CardIconControl cardIcon)
        {
            if (cardIcon == null)
            {
                return;
            }
            var button = cardIcon.GetComponentInChildren<Button>();
            if (button)
            {
                button.OnPointerClickAsObservable().Subscribe(_ => OnCardDetail(cardIcon));
                button.OnPointerHoldAsObservable().Subscribe(_ => OnCardDetail(cardIcon));
            }
        }


        /// <summary>
        /// Adds one icon per card in list order, then one icon per entry in
        /// GashaControl.costumeInfoBuff, skipping hair costumes that are the character's default
        /// hair. The costume title shows whenever the buffer has entries, even if every entry is
        /// skipped.
        /// </summary>
        void ShowResult(Card[] cards)
        {
            // A null card list returns before the costume pass, so the costume buffer is left as
            // it is.
            if (cards == null)
            {
                return;
            }
            Debug.LogFormat("ShowResult: {0}", cards.Length);
            for (int i = 0; i < cards.Length; i++)
            {
                var card = Instantiate(cardIcon, cardIconStage);
                var data = cards[i];
                Debug.LogFormat("ShowResult: {0}/{1}, ID{2}, {3}", i + 1, cards.Length, data.card_id, data);
                card.gameObject.SetActive(true);
                card.card = data;
                SetButton(card);
                card.gameObject.SetActive(true);
            }

            costumeTitle.gameObject.SetActive(GashaControl.costumeInfoBuff.IsNullOrEmpty() == false);
            if (GashaControl.costumeInfoBuff.IsNullOrEmpty() == true)
            {
                return;
            }
            for (var i = 0; i < GashaControl.costumeInfoBuff.Count; ++i)
            {
                var costumeInfo = GashaControl.costumeInfoBuff[i];
                // Hair and body costumes live in separate tables, and costume_type chooses which
                // one supplies the icon and, below, the character uid.
                var image_resource = costumeInfo.costume_type == costume_type_hair ?
                    DBaccessor.DB.Instance.CostumeHair.get_iconResource((uint)costumeInfo.costume_uid) :
                    DBaccessor.DB.Instance.CostumeBody.get_iconResource((uint)costumeInfo.costume_uid);
                if (IsDefaultHair(costumeInfo) == true)
                {
                    continue;
                }

                var newIcon = Instantiate(costumeIcon, costumeIconStage);
                newIcon.gameObject.SetActive(true);
                ImageCache.SubscribeToImage(newIcon.costumeImage, image_resource);
                var chara_uid = costumeInfo.costume_type == costume_type_hair ?
                    DBaccessor.DB.Instance.CostumeHair.get_charaUid((uint)costumeInfo.costume_uid) :
                    DBaccessor.DB.Instance.CostumeBody.get_charaUid((uint)costumeInfo.costume_uid);
                // The face image comes from the owning character's gasha entry rather than from
                // the costume table.
                ImageCache.SubscribeToImage(newIcon.faseImage, DBaccessor.DB.Instance.CharacterInfo.get_gasha_fase(chara_uid));
            }
            // The buffer is cleared only after a non-empty pass, so the same costumes aren't shown
            // again by a later result screen.
            GashaControl.costumeInfoBuff = null;
        }

        /// <summary>
        /// True only for a hair costume whose uid equals its character's default hair uid. Null
        /// info or any non-hair type returns false, so body costumes are always shown.
        /// </summary>
        bool IsDefaultHair(NwoCostumeInfo info)
        {
            if (info == null || info.costume_type != costume_type_hair)
            {
                return false;
            }

            var chara_uid = DBaccessor.DB.Instance.CostumeHair.get_charaUid((uint)info.costume_uid);
            return info.costume_uid == DBaccessor.DB.Instance.CharacterInfo.get_default_costume_hair(chara_uid);
        }

        /// <summary>
        /// Null icons, null cards, clover cards and blocked input are ignored. The display opens
        /// only if it isn't already active: the animator fades out and CloseSimpleCardDisplay is
        /// pushed as the header's back action. The block object is reset after every accepted tap,
        /// whether or not the display opened.
        /// </summary>
        void OnCardDetail(CardIconControl icon)
        {
            if (icon == null || icon.card == null || icon.card.isClover == true || GameControl.IsBlocked(icon.gameObject) == true)
            {
                return;
            }
            if ((cardDisplay != null) && (cardDisplay.isActiveAndEnabled == false))
            {
                cardDisplay.SetCardData(icon.card);

                if (animator != null)
                {
                    animator.FadeOut();
                }

                if (tutorialBackButton != null && LocalSaveData.Instance.IsTutorial() == true)
                {
                    tutorialBackButton.gameObject.SetActive(true);
                }

                cardDisplay.Open();
                HeaderControl.PushState(CloseSimpleCardDisplay);
            }
            GameControl.SetBlockObject(null);
        }

        /// <summary>
        /// Reverses OnCardDetail by closing the display, fading the animator in and hiding the
        /// tutorial back button. It is called by the header state or by the tutorial back button.
        /// </summary>
        void CloseSimpleCardDisplay()
        {
            if (cardDisplay != null)
            {
                cardDisplay.Close();
            }
            if (animator != null)
            {
                animator.FadeIn();
            }

            if (tutorialBackButton != null && LocalSaveData.Instance.IsTutorial() == true)
            {
                tutorialBackButton.gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// In the tutorial, the retry confirmation runs TutorialGashaRetryResult when the player
        /// confirms. Otherwise the button is given to the shop content before Show, because its
        /// setter fills the dialog's texts.
        /// </summary>
        public void OnGasha()
        {
            if (LocalSaveData.Instance.IsTutorial() == true)
            {
                if (tutorialGashaRetryDialog != null)
                {
                    tutorialGashaRetryDialog.ShowConfirmDialog(Message.MessageManager.Instance.GetMessage(14875),
                        Message.MessageManager.Instance.GetMessage(14874),
                        Message.MessageManager.Instance.GetMessage(14876),
                        "キャンセル",
                        TutorialGashaRetryResult
                    );
                }
            }
            else
            {
                var button = PlayerStatus.current.currentGashaButton;
                Debug.Log("OnGasha: " + button);
                gashaConfirmContent.button = button;
                gashaConfirmDialog.Show();
            }
        }

        /// <summary>
        /// An Alert result starts the purchase coroutine with OnGashaPurchase as its callback, Yes
        /// opens the shop, and any other result does nothing.
        /// </summary>
        void OnGashaConfirm(DialogControl dlg)
        {
            var button = PlayerStatus.current.currentGashaButton;
            Debug.LogWarningFormat("OnGashaConfirm: {0}, {1}, {2}", dlg.result, button.gasha, button);
            if (dlg.result == DialogControl.DialogResult.Alert)
            {
                StartCoroutine(ApiControl.GashaPurchase(button, OnGashaPurchase));
            }
            else if (dlg.result == DialogControl.DialogResult.Yes)
            {
                HeaderControl.OnShop(true);
            }
        }

        /// <summary>
        /// Also used as the tutorial retry's callback with a null response; that path resets
        /// cardFull and leaves the costume buffer untouched. cardFull becomes true when the replace
        /// list has more cards than the insert list.
        /// </summary>
        void OnGashaPurchase(ApiGashaPurchase res)
        {
            Debug.Log("OnGashaPurchase: " + PlayerStatus.current.resultCardList.Length);

            // The property pattern matches only when res, its response and response.insert are all
            // non-null.
            if (res is { response: { insert: { } } })
            {
                GashaControl.costumeInfoBuff = res.response.insert.costume_list;
            }

            GashaControl.cardFull = false;
            if (res?.response?.replace is { display_card_list: { } } && res.response.replace.display_card_list.IsNullOrEmpty() == false)
            {
                int drawCardCnt = (res.response.insert != null && res.response.insert.card_list.IsNullOrEmpty() == false) ?
                    res.response.insert.card_list.Count : 0;
                // Example: 10 display cards against 8 inserted cards sets cardFull, so the next
                // result screen opens the card-full dialog.
                GashaControl.cardFull = drawCardCnt < res.response.replace.display_card_list.Count;
            }

            // Mission popups started in Start are stopped before the scene changes.
            HeaderControl.StopMissionPopup();

            GameControl.GotoScene("GashaCut");
        }


        void OnLegal()
        {
            Debug.Log("OnLegal");
            _legal.Show();
        }

        /// <summary>
        /// The clicked link text is not used; the Scout bookmark is opened whenever it exists.
        /// </summary>
        void OnLegalOperation(string text)
        {
            var bookmark = BookmarkManager.GetBookmark((uint)BookmarkType.Scout);
            if (bookmark != null)
            {
                bookmark.OpenURL();
            }
        }

        /// <summary>
        /// Ignored while input is blocked for this object. The draw response is never read, and
        /// OnGashaPurchase(null) only resets cardFull, stops popups and changes scene.
        /// </summary>
        void TutorialGashaRetryResult()
        {
            if (GameControl.IsBlocked(gameObject) == true)
            {
                return;
            }

            StartCoroutine(ApiControl.TutorialGashadraw(response =>
            {
                OnGashaPurchase(null);
            }));
        }

        /// <summary>
        /// Binds the first result card and does nothing if input is blocked or the result list is
        /// null or empty. When the response arrives, EndTutorialGasha runs.
        /// </summary>
        void OnTutorialGashaConfirmButton()
        {
            if (GameControl.IsBlocked(gameObject) == true || PlayerStatus.current.resultCardList.IsNullOrEmpty() == true)
            {
                return;
            }
            var card_id = PlayerStatus.current.resultCardList[0].card_id;
            StartCoroutine(ApiControl.TutorialGashabind(card_id, response =>
            {
                EndTutorialGasha();
            }));
        }

        void EndTutorialGasha()
        {
            // Tutorial progress is saved before the scene changes to Home.
            LocalSaveData.Instance.SetTutorialProgress((uint)LocalSaveData.TutorialProgress.Gasha);
            GameControl.GotoScene("Home", true, false, false);
        }
    }
}
