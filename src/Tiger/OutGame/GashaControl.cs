/*
 * Drives the gasha list screen. Start wires up the buttons and shows a tips overlay with a running
 * progress value, then LoadData fetches the gasha list (through a tutorial-specific call during
 * the tutorial), and OnGashaList sorts it by priority and selects the page that matches the stored
 * category id. Page changes go through the selectedTab reactive property into OnChangeIndex and
 * the SetDetail coroutine, which fills the detail and shadow panels, animates between them and
 * restarts the pickup card cycle that FixedUpdate advances. Drawing opens a confirm dialog whose
 * close result either calls the purchase API or opens the shop, and purchase results are stored in
 * static fields before the "GashaCut" scene loads. A card detail toggle, registered as a header
 * back state, swaps the 3D model and main UI for a card detail view.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;
using Tiger.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    /// <summary>ガシャコントロール</summary>
    public class GashaControl : MonoBehaviour
    {
        /// <summary>
        /// Inspector-filled UI parts for one draw button. The array index of each entry is the
        /// index OnGasha uses to read currentGasha.button, so the inspector order has to follow the
        /// order of the gasha's button list.
        /// </summary>
        [System.Serializable]
        public class GashaButton
        {
            /// <summary>
            /// Start binds its onClick to OnGasha with this entry's array index and deactivates its
            /// object.
            /// </summary>
            public ButtonAdapter gashaButton;
            public ItemIconControl item;
            public Text numText;
            public Text costTitle;
            public GameObject costBase;
            public GameObject limitTextObj;
            public Text limitText;
        }

        /// <summary>カード変更時間です</summary>
        [SerializeField]
        private float pickupCardChangeTime = 2.0f;

        /// <summary>カメラ</summary>
        [Space]
        [SerializeField]
        private Camera mainCamera;

        /// <summary>規約ダイアログ</summary>
        [SerializeField]
        private DialogControl _legal;

        /// <summary>規約テキスト</summary>
        [SerializeField]
        private RegexHypertext _legalText;

        /// <summary>カードの名前にかけるベースのアニメーショングループ</summary>
        [Space]
        [SerializeField]
        private CompositeAnimatorGroup cardNameBaseAnimatorGroup = null;

        /// <summary>現在のガシャ</summary>
        private Gasha currentGasha = null;

        /// <summary>ガシャのリスト</summary>
        private List<Gasha> dataList = null;

        /// <summary>前回のガシャ</summary>
        private Gasha prevGasha = null;

        /// <summary>ピックアップカード</summary>
        private Card pickupCard = null;

        /// <summary>前回のピックアップカード</summary>
        private Card prevPickupCard = null;

        /// <summary>切り替えコルーチン</summary>
        private Coroutine switchCoroutine = null;

        /// <summary>
        /// Assigned in Start to the running instance so other code can reach this screen without a
        /// reference.
        /// </summary>
        public static GashaControl current;

        /// <summary>ガシャ購入で得たコスチューム情報</summary>
        public static List<NwoCostumeInfo> costumeInfoBuff;

        /// <summary>カード所持数があふれたかどうか</summary>
        public static bool cardFull;

        /// <summary>表示中のピックアップカードのインデックス</summary>
        private int pickupCardChangeIndex = 0;

        /// <summary>カード変更までの経過時間</summary>
        private float pickupCardChangeCount = 0.0f;

        /// <summary>説明文表示ボタン</summary>
        [Header("Gasha Info")]
        public ButtonAdapter[] gashaInfoButton;

        /// <summary>ガシャ説明のダイアログ</summary>
        public DialogControl gashaInfoDialog;

        /// <summary>ガシャ説明のブックマーク</summary>
        public BookmarkControl gashaInfoBookmark;

        /// <summary>読み込み中のTips表示</summary>
        [Space]
        public TipsControl tipsControl;

        /// <summary>
        /// LoadData hides this panel while the list loads and shows it afterwards. SetDetail gives
        /// it either the new or the previous gasha, depending on the page direction.
        /// </summary>
        public GashaDetailControl detailPanel;

        /// <summary>
        /// Second page panel that works with detailPanel, so the outgoing and incoming gasha are
        /// both filled before pageAnimator fades between them.
        /// </summary>
        public GashaDetailControl shadowPanel;

        /// <summary>
        /// Visible only when the selected index is above 0. OnPrev ignores clicks while GameControl
        /// reports this object as blocked.
        /// </summary>
        public ButtonAdapter prevPage;

        /// <summary>
        /// Visible only when the selected index is below the last one. Right after the list loads,
        /// it is shown only if there are at least two gashas.
        /// </summary>
        public ButtonAdapter nextPage;

        /// <summary>
        /// Receives the page count and the zero-based current index in SetDetail.
        /// </summary>
        public PageControl pageControl;

        /// <summary>
        /// Shows a one-based position. For the third of five gashas, tabIndex 2 gives the message
        /// arguments 3 and 5.
        /// </summary>
        public Text pageNumber;

        /// <summary>ガシャコントロールのアニメ制御</summary>
        public CompositeAnimatorGroup mainAnimator;

        /// <summary>ページ切り替え部分のアニメ制御</summary>
        public CompositeAnimatorGroup pageAnimator;

        /// <summary>表示するカード画像です</summary>
        [Header("Pickup Card")]
        public CardImageControl cardImage;

        /// <summary>表示するカードの名前部分</summary>
        public CompositeAnimatorGroup nameContent;

        /// <summary>表示するカード名です</summary>
        public Text cardName;

        /// <summary>表示するカードの星</summary>
        public RarityIcon[] star;

        /// <summary>表示するカードの星の縁取り</summary>
        public UnityEngine.UI.Image[] starOutline;

        /// <summary>表示するキャラクタモデルです</summary>
        public CharacterControl cardModel;

        /// <summary>表示するカードの所属アイコン</summary>
        public UnityEngine.UI.Image schoolIcon;

        /// <summary>カードの詳細を見ているかどうか</summary>
        private bool cardDetailMode = false;

        /// <summary>カード詳細を見るボタン</summary>
        [Space]
        [SerializeField]
        private ButtonAdapter cardDetailButton = null;

        /// <summary>カード詳細表示です</summary>
        [SerializeField]
        private SimpleCardDisplay cardDetail = null;

        /// <summary>カード画像のオフセット</summary>
        [SerializeField]
        private RectTransform base3DOffset = null;

        /// <summary>カードの詳細のオフセット</summary>
        [SerializeField]
        private RectTransform cardDetail3DOffset = null;

        /// <summary>キャラの向き</summary>
        [Space]
        [SerializeField]
        private float charaBaseYaw = 180f;

        /// <summary>キャラの向き</summary>
        [SerializeField]
        private float charaYaw = 45f;

        /// <summary>キャラの向きの時間</summary>
        [SerializeField]
        private float charaYawTime = 0.2f;

        /// <summary>キャラの向き動かしコルーチン</summary>
        private Coroutine charaYawFunc = null;

        /// <summary>チュートリアルでの戻るボタン</summary>
        [Space]
        [SerializeField]
        private ButtonAdapter tutorialBackButton = null;

        /// <summary>表示するボタン</summary>
        [Header("Gasha Confirm")]
        public GashaButton[] gashaButton;

        /// <summary>
        /// Opened by OnGasha outside the tutorial. Its onClose listener OnGashaConfirm branches on
        /// the dialog result.
        /// </summary>
        public DialogControl gashaConfirmDialog;

        /// <summary>
        /// Receives the chosen gasha button before the confirm dialog opens.
        /// </summary>
        public GashaShopControl gashaConfirmContent;

        /// <summary>規約ダイアログを表示するボタン</summary>
        [Header("Gasha Specified")]
        public ButtonAdapter specifiedButton;

        /// <summary>アイテムアイコンです</summary>
        [Space]
        [SerializeField]
        private ItemIconControl gashaUseItem = null;

        /// <summary>fadeInするかどうか</summary>
        private bool fadeIn = false;

        /// <summary>選択中のタブ</summary>
        private IntReactiveProperty selectedTab = new IntReactiveProperty();

        /// <summary>
        /// Runs as a coroutine. It registers listeners and the initial visibility, starts LoadData
        /// in parallel without waiting for it, and then waits for GameControl loading to end before
        /// reapplying the header and placing the model.
        /// </summary>
        private IEnumerator Start()
        {
            // The header is disabled during the tutorial. The same call is repeated once loading
            // has finished.
            HeaderControl.SetEnable(!LocalSaveData.Instance.IsTutorial(), true, false, HeaderControl.StaminaType.Stamina);

            if (LocalSaveData.Instance.IsTutorial())
            {
                // Holds tutorial progress while the list loads. LoadData clears this flag after
                // the tutorial gasha list call.
                TutorialStateControl.tutorialStop = true;
            }

            current = this;

            // Null slots in the info button array are skipped here and again in SetDetail.
            if (!gashaInfoButton.IsNullOrEmpty())
            {
                for (int i = 0; i < gashaInfoButton.Length; i++)
                {
                    if (gashaInfoButton[i] == null)
                    {
                        continue;
                    }

                    gashaInfoButton[i].onClick.AddListener(OnGashaInfo);
                }
            }

            for (int i = 0; i < gashaButton.Length; i++)
            {
                // The for-loop variable is shared across iterations, so each lambda needs its own
                // copy. Without it, every button would call OnGasha with the final value of i.
                var index = i;
                var button = gashaButton[index];
                button.gashaButton.onClick.AddListener(() => OnGasha(index));
                // Draw buttons start hidden.
                button.gashaButton.gameObject.SetActive(false);
            }

            specifiedButton.onClick.AddListener(OnSpecified);

            // The address stays empty when that bookmark is missing. It is then passed as an
            // argument to the legal text message.
            string mail = string.Empty;
            var bookmark = BookmarkManager.GetBookmark(6);
            if (bookmark != null)
            {
                mail = bookmark.url;
            }
            _legal.titleText.text = Message.MessageManager.Instance.GetMessage(19944);
            _legalText.text = Message.MessageManager.Instance.GetMessage(19945, mail);
            // Every match of "こちら" in the legal text becomes a blue clickable span that calls
            // OnLegalOperation. raycastTarget has to be on for the text to receive pointer clicks.
            _legalText.SetClickableByRegex("こちら", Color.blue, OnLegalOperation);
            _legalText.raycastTarget = true;

            // Purchase is triggered when the dialog closes, not from a button. OnGashaConfirm
            // reads the dialog's result to decide.
            gashaConfirmDialog.onClose.AddListener(OnGashaConfirm);

            mainAnimator.Mark();
            pageAnimator.Mark();
            nameContent.Mark();

            // The pickup card UI stays hidden until a gasha page is drawn.
            SetupPickupCardDisplay(null);

            // A UniRx ReactiveProperty sends its current value on subscribe, so OnChangeIndex runs
            // at once with 0. dataList is still null at that point, so it returns early.
            selectedTab.Subscribe(OnChangeIndex);
            prevPage.onClick.AddListener(OnPrev);
            nextPage.onClick.AddListener(OnNext);

            prevPage.gameObject.SetActive(false);
            nextPage.gameObject.SetActive(false);

            // OnLeave runs when GameControl leaves the screen.
            GameControl.current.onLeave.AddListener(OnLeave);
            tipsControl.gameObject.SetActive(true);
            // Update adds elapsed seconds to this value while the tips object is active.
            tipsControl.progress.Value = 0.0f;

            HeaderControl.SetDistance(mainCamera, 1.5f, 20f);

            StartCoroutine(LoadData());

            if (cardDetailButton)
            {
                cardDetailButton.onClick.AddListener(DisplayCardDetail);
            }

            if (tutorialBackButton != null && LocalSaveData.Instance.IsTutorial())
            {
                // In the tutorial, the back button toggles the card detail in the same way as the
                // detail button.
                tutorialBackButton.onClick.AddListener(DisplayCardDetail);
            }

            if (gashaUseItem != null)
            {
                gashaUseItem.gameObject.SetActive(false);
            }

            // Start finishes only after global loading ends.
            while (GameControl.IsLoading())
            {
                yield return null;
            }

            HeaderControl.SetEnable(!LocalSaveData.Instance.IsTutorial(), true, false, HeaderControl.StaminaType.Stamina);
            // Shows the model and moves it to the x position of base3DOffset.
            SetModel(true, base3DOffset);
        }

        /// <summary>破棄時に戻る処理を解除する</summary>
        void OnDestroy()
        {
            // Removes DisplayCardDetail from the header back states in case the screen is
            // destroyed while the card detail is open.
            HeaderControl.RemoveState(DisplayCardDetail);
        }

        void Update()
        {
            // Progress counts seconds only while the tips overlay is visible. Each place that
            // shows the overlay resets it to 0.
            if(tipsControl.gameObject.activeSelf)
            {
                tipsControl.progress.Value += Time.deltaTime;
            }
        }

        /// <summary>
        /// Cycles the pickup card while a gasha with two or more pickup cards is shown and the card
        /// detail is closed.
        /// </summary>
        void FixedUpdate()
        {
            // Rotation pauses while the detail is open. DisplayCardDetail also resets the counter,
            // so the full interval starts again when the detail closes.
            if (cardDetailMode)
            {
                return;
            }

            if(currentGasha == null)
            {
                return;
            }

            // With zero or one pickup card there is nothing to rotate.
            if (currentGasha.pickupCard == null || currentGasha.pickupCard.Length <= 1)
            {
                return;
            }

            // Inside FixedUpdate, Time.deltaTime returns the fixed step. With pickupCardChangeTime
            // 2 and three pickup cards, the index goes 0, 1, 2, 0, changing every 2 seconds.
            pickupCardChangeCount += Time.deltaTime;
            if (pickupCardChangeCount >= pickupCardChangeTime)
            {
                // The counter resets to 0 instead of subtracting the interval, so any overshoot
                // past the interval is dropped.
                pickupCardChangeCount = 0;

                pickupCardChangeIndex++;
                if (pickupCardChangeIndex >= currentGasha.pickupCard.Length)
                {
                    pickupCardChangeIndex = 0;
                }

                SetPickupCard();
            }
        }

        /// <summary>外部データを読み込む </summary>
        /// <returns>コルーチン</returns>
        IEnumerator LoadData()
        {
            // Waits for global loading before requesting data.
            while (GameControl.IsLoading())
            {
                yield return null;
            }

            HeaderControl.SetDistance(mainCamera, 1.5f, 20f);

            // The detail panel stays hidden until the list request has completed.
            detailPanel.gameObject.SetActive(false);

            if (LocalSaveData.Instance.IsTutorial())
            {
                // The tutorial uses its own list API. Both branches pass the result to OnGashaList
                // through the callback.
                yield return ApiControl.TutorialGashalist((_) =>
                {
                    OnGashaList();
                });

                // Releases the tutorial hold that Start set.
                TutorialStateControl.tutorialStop = false;
            }
            else
            {
                // Player data is loaded before the gasha list is requested.
                yield return PlayerStatus.current.LoadData();
                yield return ApiControl.GashaList((_) =>
                {
                    OnGashaList();
                });
            }

            // Hides the tips overlay and shows the detail panel after the list request.
            tipsControl.gameObject.SetActive(false);
            detailPanel.gameObject.SetActive(true);
        }

        #region インタフェース

        /// <summary>画面を離れるとき</summary>
        public void OnLeave(System.Action cancel)
        {
            Debug.Log("OnLeave", nameContent);
            // Fades out the card name and releases the cached banner image of each gasha in the
            // player's list.
            nameContent.FadeOut();
            if (!PlayerStatus.current.gashaList.IsNullOrEmpty())
            {
                PlayerStatus.current.gashaList.ForEach(gasha =>
                {
                    ImageCache.Remove(gasha.bundleName, gasha.imageName);
                });
            }
        }

        /// <summary>GachaListが読まれたら</summary>
        private void OnGashaList()
        {
            Debug.Log("OnGashaList: " + PlayerStatus.current.gashaList.Count);
            // dataList refers to the same List object as PlayerStatus.current.gashaList. Sort
            // therefore reorders the shared list, and FindIndex below searches the sorted order.
            dataList = PlayerStatus.current.gashaList;
            for (int i = 0; i < dataList.Count(); i++)
            {
                Debug.LogFormat("OnGashaList[{0}]: {1}", i, dataList[i]);
            }

            // 優先順位情報での並べ替えを行う
            dataList.Sort((target1, target2) =>
            {
                if (target1.data.priority > target2.data.priority)
                {
                    return 1;
                }
                if (target1.data.priority < target2.data.priority)
                {
                    return -1;
                }

                return 0;
            });

            if (prevPage != null)
            {
                prevPage.gameObject.SetActive(false);
            }
            if (nextPage != null)
            {
                // Only the next button can apply on page 0, and only when there is a second gasha.
                nextPage.gameObject.SetActive(dataList.Count > 1);
            }

            // Returns to the gasha last shown, since SetDetail stores its id in gashaCategoryId.
            // Falls back to page 0 when that id is not in the list.
            int index = PlayerStatus.current.gashaList.FindIndex((a) =>
            {
                return a.gasha_id == PlayerStatus.current.gashaCategoryId;
            });

            // SetValueAndForceNotify notifies even when the value is unchanged. This matters
            // because selectedTab is usually already 0, and the first page would otherwise never
            // be drawn.
            selectedTab.SetValueAndForceNotify(index >= 0 ? index : 0);
        }

        /// <summary>左にスクロール </summary>
        private void OnPrev()
        {
            if (GameControl.IsBlocked(prevPage.gameObject))
            {
                return;
            }

            // Marks backward navigation. SetDetail then puts the new gasha on detailPanel and
            // fades pageAnimator in.
            fadeIn = true;

            Debug.Log("OnPrev: " + selectedTab);
            var tabIndex = selectedTab.Value;
            // Clamped at 0. A ReactiveProperty only notifies when its value changes, so clicking
            // on the first page does nothing.
            selectedTab.Value = Mathf.Max(tabIndex - 1, 0);
            Debug.LogFormat("selectedTab: {0}/{1}", selectedTab, dataList.Count);
        }

        /// <summary>右にスクロール </summary>
        private void OnNext()
        {
            if (GameControl.IsBlocked(nextPage.gameObject))
            {
                return;
            }

            // Marks forward navigation. SetDetail then puts the new gasha on shadowPanel and fades
            // pageAnimator out.
            fadeIn = false;

            Debug.Log("OnNext: " + selectedTab);
            var tabIndex = selectedTab.Value;
            // Clamped at the last index. For example, with 4 gashas, index 3 stays 3 and sends no
            // notification.
            selectedTab.Value = Mathf.Min(tabIndex + 1, dataList.Count - 1);
        }

        /// <summary>ページの変更</summary>
        /// <param name="tabIndex">タブのインデックス</param>
        public void OnChangeIndex(int tabIndex)
        {
            // Also covers the first call from the subscription in Start, when the list is not
            // loaded yet.
            if (dataList.IsNullOrEmpty())
            {
                return;
            }

            if (prevPage != null)
            {
                prevPage.gameObject.SetActive(tabIndex > 0);
            }
            if (nextPage != null)
            {
                nextPage.gameObject.SetActive(tabIndex < dataList.Count - 1);
            }

            Debug.Log("OnChangeIndex:" + tabIndex);
            // Each index change starts its own SetDetail coroutine.
            StartCoroutine(SetDetail(tabIndex));
        }

        /// <summary>ガシャの詳細を取得</summary>
        /// <param name="tabIndex">タブ</param>
        /// <returns>コルーチン</returns>
        IEnumerator SetDetail(int tabIndex)
        {
            if (dataList.IsNullOrEmpty())
            {
                // Clears the input block even when there is nothing to draw.
                GameControl.SetBlockObject(null);
                yield break;
            }

            // Hides the previous pickup card until SetPickupCard shows the new one at the end.
            SetupPickupCardDisplay(null);

            currentGasha = dataList[tabIndex];
            SetUseItemDisplay(currentGasha);

            // Keeps the gasha shown before this one for the page transition. It is null on the
            // first draw, which takes the branch without animation.
            var prevGashaBuff = prevGasha;
            prevGasha = currentGasha;

            // Stored so that returning from the GashaCut scene through OnBack reopens this gasha
            // in OnGashaList.
            PlayerStatus.current.gashaCategoryId = currentGasha.gasha_id;

            pageControl.pageCount = dataList.Count;
            pageControl.pageNumber = tabIndex;

            pageNumber.text = Message.MessageManager.Instance.GetMessage(13054, new object[] { tabIndex + 1, dataList.Count });

            // そのままの情報をセット
            if (prevGashaBuff != null)
            {
                // The direction decides which panel gets the draw buttons and the new gasha.
                // Backward puts them on detailPanel and the old gasha on shadowPanel, then fades
                // in. Forward does the mirror image and fades out. Both panels are filled before
                // the animation starts.
                if (fadeIn)
                {
                    detailPanel.SetGashaButton(currentGasha, gashaButton, Message.MessageManager.Instance.GetMessage(9919));
                    yield return shadowPanel.SetGasha(prevGashaBuff);
                    yield return detailPanel.SetGasha(currentGasha);
                    yield return pageAnimator.FadeIn(false).onComplete.ToYieldInstruction();
                }
                else
                {
                    shadowPanel.SetGashaButton(currentGasha, gashaButton, Message.MessageManager.Instance.GetMessage(9919));
                    yield return detailPanel.SetGasha(prevGashaBuff);
                    yield return shadowPanel.SetGasha(currentGasha);
                    yield return pageAnimator.FadeOut().onComplete.ToYieldInstruction();
                }
            }
            else
            {
                detailPanel.SetGashaButton(currentGasha, gashaButton, Message.MessageManager.Instance.GetMessage(9919));
                yield return detailPanel.SetGasha(currentGasha);
            }

            // 説明文の表示ボタン対応
            if (!gashaInfoButton.IsNullOrEmpty())
            {
                // Info buttons appear only when the current gasha has a rate bookmark with a
                // non-empty URL.
                bool isRateBookmarkExists = currentGasha != null && currentGasha.rateBookmark != null && !currentGasha.rateBookmark.url.IsNullOrEmpty();

                for (int i = 0; i < gashaInfoButton.Length; i++)
                {
                    if (gashaInfoButton[i] == null)
                    {
                        continue;
                    }

                    gashaInfoButton[i].gameObject.SetActive(isRateBookmarkExists);
                }
            }

            // Each new page restarts the pickup cycle from its first card with a full interval.
            pickupCardChangeIndex = 0;
            pickupCardChangeCount = 0;
            SetPickupCard();
            // Drawing is finished, so input blocking is lifted.
            GameControl.SetBlockObject(null);
        }

        /// <summary>ピックアップカードの表示設定</summary>
        private void SetPickupCard()
        {
            if (currentGasha == null)
            {
                return;
            }

            // Wraps the pickup card data at the current cycle index in a new Card.
            pickupCard = new Card(currentGasha.pickupCard[pickupCardChangeIndex]);
            if (pickupCard == null)
            {
                pickupCard = new Card(PlayerStatus.current.cardList.ElementAtOrDefault(0));
            }
            SetupPickupCardDisplay(pickupCard);

            // After display, the stored card is raised to its maximum limit and level.
            pickupCard.limit_level = pickupCard.limitMax;
            pickupCard.level = pickupCard.LevelMax;
        }

        /// <summary>アイテムの使用表示設定</summary>
        /// <param name="target">ガシャ</param>
        private void SetUseItemDisplay(Gasha target)
        {
            if (target == null || gashaUseItem == null)
            {
                return;
            }

            // Hidden first, so a gasha with no item-cost button leaves the icon hidden.
            gashaUseItem.gameObject.SetActive(false);

            Gasha.Button targetButton = null;
            if (!target.button.IsNullOrEmpty())
            {
                // Picks the first button whose cost is not one of the two paid point types.
                targetButton = target.button.Find((button) =>
                {
                    return IsUseOtherItemGashaButton(button);
                });
            }
            if (targetButton == null)
            {
                return;
            }

            gashaUseItem.gameObject.SetActive(true);
            // Looks up the player's item with the same group and id. When the player has none, a
            // count-0 Item with that group and id is used so the icon still shows.
            var item = PlayerStatus.current.itemList.Find((a) =>
            {
                return a.item_group == targetButton.cost_item.item_group && a.item_id == targetButton.cost_item.item_id;
            });
            gashaUseItem.item = item != null ? item : new Item(targetButton.cost_item.item_group, targetButton.cost_item.item_id, 0);

            // Texts of zero or one character are left unchanged. Longer texts lose their first
            // character.
            if (gashaUseItem.itemNumber == null || gashaUseItem.itemNumber.text.Count() <= 1)
            {
                return;
            }

            // 先頭に記号がいるもの (¥など) は先頭を削る
            gashaUseItem.itemNumber.text = gashaUseItem.itemNumber.text.Substring(1);
        }

        /// <summary>アイテム使用されているガシャの選択肢になっているか判定する</summary>
        /// <param name="target">ガシャの選択肢</param>
        /// <returns>アイテム使用されているガシャの選択肢になっているか</returns>
        private bool IsUseOtherItemGashaButton(Gasha.Button target)
        {
            // True for any non-null button whose cost type is neither PaidAppileStorePoint nor
            // PaidCashPoint.
            return target != null && target.cost_type != Gasha.Button.CostType.PaidAppileStorePoint && target.cost_type != Gasha.Button.CostType.PaidCashPoint;
        }

        /// <summary>ピックアップされるカードを設定</summary>
        /// <param name="setCard">セットしたいカード</param>
        private void SetupPickupCardDisplay(Card setCard)
        {
            Debug.Log("SetPickupCard: " + setCard);

            // A null card hides the card image, the model and the name.
            if (setCard != null)
            {
                cardImage.gameObject.SetActive(true);
                nameContent.gameObject.SetActive(true);

                cardImage.card = setCard;

                cardName.text = setCard.CardGashaName;
                ImageCache.SubscribeToImage(schoolIcon, setCard.SchoolIcon, false);
                // Enables one star per index below the rarity, and the outline of the same index
                // must exist. Rarity 3 with five star slots lights indices 0 to 2.
                for (int i = 0; i < star.Length; i++)
                {
                    var enableStar = i < setCard.Rarity;
                    star[i].SetActiveAndType(enableStar, false);
                    starOutline[i].gameObject.SetActive(enableStar);
                }

                cardModel.gameObject.SetActive(true);
                cardModel.dynamicBonesOff = true;
                cardModel.SetCardData(setCard);
            }
            else
            {
                cardImage.gameObject.SetActive(false);
                cardModel.gameObject.SetActive(false);
                nameContent.gameObject.SetActive(false);
            }
        }

        /// <summary>キャラクター回転</summary>
        private IEnumerator PlayCharaYaw()
        {
            // Turns the model linearly from charaBaseYaw plus charaYaw back to charaBaseYaw over
            // 0.1 s. With 180 and 45, it starts at 225, reaches 202.5 at 0.05 s and is set to
            // exactly 180 after the loop.
            float yawTime = 0.1f;
            float yawTimeCount = 0f;
            while (yawTime > yawTimeCount)
            {
                TBtransform.SetRotationY(cardModel.transform, charaBaseYaw + charaYaw * (1f - (yawTimeCount / yawTime)));
                yield return null;
                yawTimeCount += Time.deltaTime;
            }

            TBtransform.SetRotationY(cardModel.transform, charaBaseYaw);
        }

        /// <summary>排出率の説明情報を表示する</summary>
        public void OnGashaInfo()
        {
            if (currentGasha == null)
            {
                return;
            }

            Debug.Log("OnGashaInfo: " + currentGasha.rateBookmark);
            // The dialog gets a one-element array holding the current gasha's rate bookmark.
            gashaInfoBookmark.SetBookmark(new Bookmark[1] { currentGasha.rateBookmark });
            gashaInfoDialog.Show();
        }

        /// <summary>ガシャを引いたとき</summary>
        /// <param name="idx">ボタンのインデックス</param>
        public void OnGasha(int idx)
        {
            // In the tutorial, the button index is not used. The tutorial draw API is called
            // directly and OnGashaPurchase receives null, so the confirm dialog is skipped.
            if (LocalSaveData.Instance.IsTutorial())
            {
                if (GameControl.IsBlocked(this.gameObject))
                {
                    return;
                }
                StartCoroutine(ApiControl.TutorialGashadraw((_) =>
                {
                    OnGashaPurchase(null);
                }));
            }
            else
            {
                if (currentGasha == null)
                {
                    return;
                }

                Debug.Log("OnGasha: " + idx);
                // idx comes from the gashaButton array order, so it indexes the gasha's button
                // list directly.
                var targetButton = currentGasha.button[idx];

                // Stored on PlayerStatus because OnGashaConfirm reads the selection back from
                // there when the dialog closes.
                PlayerStatus.current.currentGashaButton = targetButton;

                gashaConfirmContent.button = targetButton;
                gashaConfirmDialog.Show();
            }
        }

        /// <summary>ガシャを引く操作確定</summary>
        /// <param name="dlg">ダイアログ</param>
        private void OnGashaConfirm(DialogControl dlg)
        {
            var targetButton = PlayerStatus.current.currentGashaButton;
            Debug.LogWarningFormat("OnGashaConfirm: {0}, {1}, {2}", dlg.result, targetButton.gasha, targetButton);
            // An Alert result buys through the purchase API, and Yes opens the shop. Any other
            // result does nothing.
            if (dlg.result == DialogControl.DialogResult.Alert)
            {
                StartCoroutine(ApiControl.GashaPurchase(targetButton, OnGashaPurchase));
            }
            else if (dlg.result == DialogControl.DialogResult.Yes)
            {
                HeaderControl.OnShop(true);
            }
        }

        /// <summary>ガシャ購入結果を受け取ったら</summary>
        private void OnGashaPurchase(ApiGashaPurchase res)
        {
            Debug.Log("OnGashaPurchase: " + PlayerStatus.current.resultCardList.Length);
            // Shows the tips overlay with progress reset to 0 during the scene change.
            tipsControl.gameObject.SetActive(true);
            tipsControl.progress.Value = 0.0f;

            SetupPickupCardDisplay(null);
            cardFull = false;
            if (res != null && res.response != null && res.response.insert != null)
            {
                // Costume info is stored only when the response contains an insert section.
                costumeInfoBuff = res.response.insert.costume_list;
            }
            cardFull = false;
            // cardFull is set when more cards are displayed than inserted. For example, 10
            // displayed and 7 inserted gives true. With no insert list the count is 0, so any
            // non-empty display list gives true.
            if (res != null && res.response != null && res.response.replace != null && !res.response.replace.display_card_list.IsNullOrEmpty())
            {
                int cardCount = res.response.insert != null && !res.response.insert.card_list.IsNullOrEmpty() ? res.response.insert.card_list.Count : 0;
                cardFull = cardCount < res.response.replace.display_card_list.Count;
            }

            // OnBack is registered as the header back state before the scene change to GashaCut.
            HeaderControl.PushState(OnBack);
            HeaderControl.StopMissionPopup();
            GameControl.GotoScene("GashaCut", false, true, true, HeaderControl.StaminaType.Stamina, 1, 0, true, 15f, 100f, null);
        }

        /// <summary>ガシャ演出から戻るときに呼ばれる</summary>
        private static void OnBack()
        {
            Debug.Log("ガシャ一覧に戻る");
            // Blocks input on the GameControl object. SetDetail clears the block once the reloaded
            // screen has drawn a page.
            GameControl.SetBlockObject(GameControl.current.gameObject);
            // Reloads the Gasha scene. OnGashaList then reselects the gasha stored in
            // gashaCategoryId.
            GameControl.GotoScene("Gasha", false, false, false, HeaderControl.StaminaType.Stamina, 10005, 10124, true, 15f, 100f, null);
        }

        /// <summary>規約ダイアログを表示する </summary>
        private void OnSpecified()
        {
            Debug.Log("OnSpecified");
            _legal.Show();
        }

        /// <summary>規約のブックマークを表示する</summary>
        /// <param name="text">押されたテキスト</param>
        private void OnLegalOperation(string text)
        {
            // The clicked text is not used. The URL of bookmark 11 opens only when that bookmark
            // exists.
            var bookmark = BookmarkManager.GetBookmark(11);

            if (bookmark != null)
            {
                bookmark.OpenURL();
            }
        }

        /// <summary>カードの詳細を表示する</summary>
        private void DisplayCardDetail()
        {
            // Toggles between the card detail and the normal view, and does nothing while this
            // object is blocked.
            if (GameControl.IsBlocked(this.gameObject))
            {
                return;
            }

            cardDetailMode = !cardDetailMode;
            // Restarts the pickup interval so rotation resumes with a full wait.
            pickupCardChangeCount = 0f;

            if (cardDetailMode)
            {
                if (cardDetail != null)
                {
                    // A maxed copy supplies LevelMax and limitMax values, which are passed along
                    // with pickupCard.
                    Card limitedCard = new Card(pickupCard);
                    limitedCard.limit_level = limitedCard.limitMax;
                    limitedCard.level = limitedCard.LevelMax;
                    cardDetail.SetCardData(pickupCard, false, limitedCard.LevelMax, limitedCard.limitMax);
                }

                // Registers itself as the header back state so it can run again and close the
                // detail. Closing removes that state.
                HeaderControl.PushState(DisplayCardDetail);
            }
            else
            {
                HeaderControl.RemoveState(DisplayCardDetail);
            }

            if (tutorialBackButton != null && LocalSaveData.Instance.IsTutorial())
            {
                tutorialBackButton.gameObject.SetActive(cardDetailMode);
            }

            // Stops any running transition so two switches never animate at the same time.
            if (switchCoroutine != null)
            {
                StopCoroutine(switchCoroutine);
            }
            switchCoroutine = StartCoroutine(SwitchCardDetail());
        }

        /// <summary>モデルのアクティブを設定</summary>
        /// <param name="setActive">有効状態</param>
        /// <param name="target">ターゲットの位置</param>
        private void SetModel(bool setActive, RectTransform target)
        {
            if (cardModel != null)
            {
                // Clears the 2D offset target and copies only the x of the target's world position
                // to the model.
                cardModel.pos2DOffsetTarget = null;
                cardModel.gameObject.SetActive(setActive);
                if (target != null)
                {
                    Vector3 pos = cardModel.transform.position;
                    pos.x = target.position.x;
                    cardModel.transform.position = pos;
                }
            }
        }

        /// <summary>詳細表示切り替えコルーチン</summary>
        private IEnumerator SwitchCardDetail()
        {
            if (cardDetail == null || mainAnimator == null || cardNameBaseAnimatorGroup == null)
            {
                // If any part is missing, the switch ends here without the SetBlockObject(null)
                // call at the end.
                yield break;
            }

            // Opening goes in order: stop any running yaw and reset the rotation to 180, hide the
            // model, fade out both animator groups and wait for each, then open the detail and
            // wait for its animation.
            if (cardDetailMode)
            {
                if (charaYawFunc != null)
                {
                    StopCoroutine(charaYawFunc);
                    charaYawFunc = null;
                }
                TBtransform.SetRotationY(cardModel.transform, 180f);

                SetModel(false, cardDetail3DOffset);
                mainAnimator.FadeOut();
                cardNameBaseAnimatorGroup.FadeOut();
                while (mainAnimator.isPlaying.Value)
                {
                    yield return null;
                }
                while (cardNameBaseAnimatorGroup.isPlaying.Value)
                {
                    yield return null;
                }
                cardDetail.Open();
                while (cardDetail.IsAnimation())
                {
                    yield return null;
                }
            }
            else
            {
                // Closing reverses that order: close the detail and wait, fade both groups in and
                // wait, then show the model at base3DOffset.
                cardDetail.Close();
                while (cardDetail.IsAnimation())
                {
                    yield return null;
                }
                mainAnimator.FadeIn(false);
                cardNameBaseAnimatorGroup.FadeIn(false);
                while (mainAnimator.isPlaying.Value)
                {
                    yield return null;
                }
                while (cardNameBaseAnimatorGroup.isPlaying.Value)
                {
                    yield return null;
                }
                SetModel(true, base3DOffset);
            }

            // Lifts input blocking after either transition completes.
            GameControl.SetBlockObject(null);
        }
        #endregion
    }
}
