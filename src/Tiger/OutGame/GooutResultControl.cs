/*
 * Plays two coroutine-driven sequences on one screen. One runs when a trip starts and the other
 * runs when its result is collected. Each loads a stage background and a character. It plays a
 * state panel with the character's action and then fades the background away. The end sequence
 * also requests the result from the server and adds the returned items to PlayerStatus. It then
 * shows a level-up animation, one dialog per item and an optional raid boss discovery with bonus
 * dialogs. The steps share one timer, countTime, which FixedUpdate advances while playCount is
 * set, so they must run one after another. Input is handled by pairing HeaderControl.PushState
 * with RemoveState and by switching GameControl.SetBlockObject between null while input is
 * expected and this.gameObject otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Sound;
using DBaccessor;
using AssetBundles;
using Message;
using Caltenex.WebNetwork;
using UniRx;

namespace Tiger.OutGame
{
    public class GooutResultControl : MonoBehaviour
    {
        /// <summary>
        /// Seconds the state panel stays up after the character action and sound, measured with
        /// countTime; a skip ends it early.
        /// </summary>
        public float stateWaitTime = 2.0f;
        /// <summary>
        /// Duration in seconds of MoveCharaPosX; the character slides linearly over it.
        /// </summary>
        public float charaMoveTime = 0.5f;
        /// <summary>
        /// Duration in seconds of every FadeImage call, used both for fading the background in and
        /// for fading it out.
        /// </summary>
        public float bgFadeTime = 0.3f;

        public TouchActionCharacterControl charaModel;
        public BlockerControl blocker;

        [Space]
        public GameObject stateObj;
        public UnityEngine.UI.Text stateCharaText;
        public UnityEngine.UI.Button stateSkipBoutton;
        /// <summary>
        /// Faded in by PlayState before the character action and faded out after the timed wait.
        /// </summary>
        public CompositeAnimatorGroup[] stateAnimatorGroup;
        /// <summary>
        /// Only its world x is used, as the end of the character slide in PlayEnd; when null the
        /// slide ends at x 0, which is also where it starts.
        /// </summary>
        public RectTransform charaEndPos;

        [Space]
        public GameObject startObj;

        [Space]
        public GameObject endObj;
        [Space]
        public CompositeAnimatorGroup[] resultObj;

        [Space]
        public CharacterLevelUpUIControl levelUpUI;

        [Space]
        public CompositeAnimatorGroup[] itemGetDialog;
        public UnityEngine.UI.Image itemImage;
        public UnityEngine.UI.Text itemText;
        public GameObject maxHaveOverObj;
        public ButtonAdapter itemButton;

        [Space]
        public UnityEngine.UI.Image resultBG;

        [Space]
        public GameObject bossDisplayObj;
        public CompositeAnimatorGroup bossDisplayAnimatorGroup;
        public UnityEngine.UI.Image bossImage;
        public UnityEngine.UI.Text bossName;
        public UnityEngine.UI.Text bossLevel;

        [Space]
        public DialogControl bossBonusDialog;
        public RewardIconControl bossBonusDialogReward;

        /// <summary>
        /// FixedUpdate adds to countTime while playCount is true. PlayState, FadeImage and
        /// MoveCharaPosX each reset countTime to 0 and compare it against their own duration, so
        /// none of them may overlap another.
        /// </summary>
        private bool playCount = false;
        private float countTime = 0;

        /// <summary>
        /// Set by the skip button or by the header state pushed in PlayState, and cleared at the
        /// start of each PlayState.
        /// </summary>
        private bool skipState = false;

        /// <summary>
        /// True from a Yes in the boss bonus dialog until GoRaid reports failure; RaidBossDisplay
        /// holds while it is set.
        /// </summary>
        private bool goRaid = false;
        private bool skipRaidAnimation = false;

        /// <summary>
        /// Set by OnPushButton and polled by WaitPushButton.
        /// </summary>
        private bool pushButton = false;

        /// <summary>
        /// True for the whole of PlayStart or PlayEnd, including when their guard fails, so callers
        /// can poll it to wait for a sequence.
        /// </summary>
        public bool isPlaying { get; protected set; }

        /// <summary>
        /// Filled from the result response in PlayEnd and read by RaidBossDisplay; reset at the
        /// start of each PlayEnd so an earlier discovery is not shown again.
        /// </summary>
        private NwoRaidDiscovery raidDiscovery = null;

        /// <summary>
        /// Runs the departure presentation only when the character is in PlayerStatus and the
        /// model, background and state panel are set; otherwise it only toggles isPlaying.
        /// </summary>
        public IEnumerator PlayStart(GooutListData target)
        {
            isPlaying = true;

            var chara = GetChara(target.charaId);
            if (chara != null && charaModel != null && resultBG != null && stateObj != null)
            {
                //ヘッダーコントロール変更
                HeaderControl.SetEnable(false, false, false, HeaderControl.StaminaType.Stamina);

                if (blocker != null)
                {
                    blocker.Show();
                }

                //ステート
                yield return StartCoroutine(PlayState(target, true, startObj));

                // The model is hidden before the fade, so only the background fades out.
                charaModel.gameObject.SetActive(false);

                //BG処理
                yield return StartCoroutine(FadeImage(resultBG, 1.0f, 0.0f));
                // LoadCharaAndBGDisplay enables the image again on the next sequence after loading
                // a new sprite.
                resultBG.enabled = false;

                //ヘッダーコントロール変更
                HeaderControl.SetEnable(true, true, false, HeaderControl.StaminaType.Stamina);
            }

            isPlaying = false;
        }

        /// <summary>
        /// Requests the result first, then shows the state panel, slide, level-up, item dialogs and
        /// raid boss discovery in that order before fading out.
        /// </summary>
        public IEnumerator PlayEnd(GooutListData target)
        {
            isPlaying = true;

            var chara = GetChara(target.charaId);
            if (chara != null && charaModel != null && resultBG != null && levelUpUI != null)
            {
                //レベルとExpの事前退避
                var levelBuff = chara.Rank;
                var expBuff = chara.Exp; 

                List<GetItemData> getItemList = new List<GetItemData>();
                raidDiscovery = null;

                if (blocker != null)
                {
                    blocker.Show();
                }

                //前回の画像消去
                resultBG.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

                yield return StartCoroutine(ApiControl.GooutResult(target.slotId, res =>
                    {
                        // The discovery is only read inside this branch, so a response with a raid
                        // discovery but no added items leaves raidDiscovery null and no boss is
                        // shown.
                        if(res.response != null && res.response.add != null && !res.response.add.add_item_list.IsNullOrEmpty())
                        {
                            for (int i = 0; i < res.response.add.add_item_list.Count; i++)
                            {
                                // Each added item updates PlayerStatus at once and, when found, is
                                // queued in getItemList for one dialog.
                                SetGetItemData(res.response.add.add_item_list[i], getItemList);
                            }

                            if (res.response.replace != null && res.response.replace.raid_discovery != null)
                            {
                                raidDiscovery = res.response.replace.raid_discovery;
                            }
                        }
                    }));

                //ヘッダーコントロール変更
                HeaderControl.SetEnable(false, false, false, HeaderControl.StaminaType.Stamina);

                //ステート
                yield return StartCoroutine(PlayState(target, false, endObj));

                //キャラ移動
                yield return StartCoroutine(MoveCharaPosX(0.0f, charaEndPos != null ? charaEndPos.position.x : 0.0f));

                yield return StartCoroutine(PlayAnimatorGroupArray(resultObj, true));

                levelUpUI.gameObject.SetActive(true);
                yield return StartCoroutine(levelUpUI.StartAnime(target.charaId, levelBuff, expBuff, chara.Rank, chara.Exp, false));
                // Restores this object as the block object after the level-up animation; the waits
                // below clear it only while they expect input.
                GameControl.SetBlockObject(this.gameObject);
                levelUpUI.gameObject.SetActive(false);

                if(!getItemList.IsNullOrEmpty())
                {
                    for(int i = 0; i < getItemList.Count; i++)
                    {
                        // The sound plays once for each item, just before its dialog.
                        SoundManager.PlaySE(SOUNDSE.Defs.SE_1044);

                        yield return StartCoroutine(PlayItemGetDialog(getItemList[i].id,getItemList[i].num, getItemList[i].over));
                    }
                }
                // Does nothing unless the response carried a raid discovery.
                yield return StartCoroutine(RaidBossDisplay());

                yield return StartCoroutine(PlayAnimatorGroupArray(resultObj, false));

                //BG処理
                charaModel.gameObject.SetActive(false);
                yield return StartCoroutine(FadeImage(resultBG, 1.0f, 0.0f));
                resultBG.enabled = false;

                //ヘッダーコントロール変更
                GameControl.SetBlockObject(null);
                // The block object is cleared before the header is enabled again at the end of the
                // sequence.
                HeaderControl.SetEnable(true, true, false, HeaderControl.StaminaType.Stamina);
            }

            isPlaying = false;
        }

        /// <summary>
        /// Forwards the item's id and value to the overload below.
        /// </summary>
        void SetGetItemData(NwoItem addItem,List<GetItemData> target = null)
        {
            SetGetItemData(addItem.item_id, addItem.value,target);

        }

        /// <summary>
        /// Adds addNum to the matching owned item, capped at the item's max, and queues a dialog
        /// entry. A zero id, a zero amount or an empty item list does nothing, and an id not in the
        /// list is neither applied nor queued.
        /// </summary>
        void SetGetItemData(uint itemId,int addNum, List<GetItemData> target = null)
        {
            if (itemId == 0) return;
            if (addNum == 0) return;
            if (PlayerStatus.current.itemList.IsNullOrEmpty()) return;

            for(int i = 0; i < PlayerStatus.current.itemList.Count; i++)
            {
                if(PlayerStatus.current.itemList[i].info.uid == itemId)
                {
                    // Example: count 95, addNum 10 and max 99 give total 105, setNum 99 and over
                    // true, while the dialog still shows 10.
                    int total = PlayerStatus.current.itemList[i].count + addNum;
                    int buffmax = (int)PlayerStatus.current.itemList[i].info.max;
                    int setNum = total < buffmax ? total : buffmax;

                    if(target != null)
                    {
                        target.Add(new GetItemData(itemId,addNum, buffmax < total));
                    }

                    //スタミナの時は、コインを消費しないため、という暴挙
                    if(itemId == 10000)
                    {
                        // For this one id the same capped value is also written to coin.Value.
                        PlayerStatus.current.coin.Value = setNum;
                    }

                    // The list entry is replaced with a new Item built from the id and the capped
                    // count.
                    PlayerStatus.current.itemList[i] = new Item(itemId, setNum);

                    break;
                }
            }
        }

        /// <summary>
        /// One entry per item dialog. num is the amount added, not the new total, and over is true
        /// when the uncapped total went past max.
        /// </summary>
        class GetItemData
        {
            public uint id;
            public int num;
            public bool over;

            public GetItemData(uint setId, int setNum,bool setOver)
            {
                id = setId;
                num = setNum;
                over = setOver;
            }
        }

        /// <summary>
        /// Loads the stage background and the character with its departure or return action, waits
        /// for the model to load, then fades the background in. It does nothing when target,
        /// charaModel or resultBG is null.
        /// </summary>
        IEnumerator LoadCharaAndBGDisplay(GooutListData target, bool start)
        {
            if(target != null && charaModel != null && resultBG != null)
            {
                //BG処理

                //前回の画像消去
                resultBG.enabled = false;
                resultBG.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

                yield return StartCoroutine(LoadImage(resultBG, DB.Instance.TravelInfo.get_resultImage(target.stageId)));

                uint actionId = GetStateCharaAction(target.charaId, start);

                charaModel.gameObject.SetActive(false);
                // The model stays inactive while it loads, and PlayState activates it.
                charaModel.SetCharacterWithAction(target.charaId, 0, 0, null, actionId);
                charaModel.dynamicBonesOff = true;
                // Places the model at x 0, which is also the start of the slide in PlayEnd.
                SetCharaPosX(0.0f);

                while (!charaModel.IsLoadEnd())
                {
                    yield return null;
                }

                //無様な技:添え物の文字列を消したかった
                charaModel.SetText(actionId);

                // The blocker is hidden only after loading finishes; PlayStart and PlayEnd show it
                // before this point.
                if (blocker != null)
                {
                    blocker.Hide();
                }
                resultBG.enabled = true;

                yield return StartCoroutine(FadeImage(resultBG, 0.0f, 1.0f));
            }
        }

        /// <summary>
        /// Loading completes before skipState is reset and the skip handler is pushed, so a skip
        /// pressed during loading is discarded.
        /// </summary>
        IEnumerator PlayState(GooutListData target, bool start,GameObject displayObj)
        {
            //初めに非同期で読んだCharaのロードを待つ
            yield return StartCoroutine(LoadCharaAndBGDisplay(target, start));

            skipState = false;

            GameControl.SetBlockObject(null);
            HeaderControl.PushState(OnSkipState);

            if(displayObj != null)
            {
                displayObj.SetActive(true);

            }

            if (stateObj != null)
            {
                stateObj.SetActive(true);

            }

            yield return StartCoroutine(PlayAnimatorGroupArray(stateAnimatorGroup, true));

            if(charaModel != null)
            {
                charaModel.gameObject.SetActive(true);
                // The action is started while the meshes are off, and they are switched on one
                // frame later.
                charaModel.SetMeshRendererActive(false);
                charaModel.PlayAction(GetStateCharaAction(target.charaId, start), false);

                yield return null;
                charaModel.SetMeshRendererActive(true);

                // A skip here leaves skipState true, so the timed wait below ends at once as well.
                while (charaModel.IsPlayAction() && !skipState)
                {
                    yield return null;
                }
            }

            if (start)
            {
                SoundManager.PlaySE(SOUNDSE.Defs.SE_1042);
            }
            else
            {
                SoundManager.PlaySE(SOUNDSE.Defs.SE_1043);
            }

            //キャラ表示処理
            playCount = true;
            countTime = 0;

            // With stateWaitTime 2.0 and a fixed step of 0.02 this takes about 100 fixed updates
            // unless skipped.
            while (countTime < stateWaitTime && !skipState)
            {
                yield return null;
            }

            HeaderControl.RemoveState(OnSkipState);

            // Input is blocked again before the panel fades out.
            GameControl.SetBlockObject(this.gameObject);

            yield return StartCoroutine(PlayAnimatorGroupArray(stateAnimatorGroup, false));

            if (displayObj != null)
            {
                displayObj.SetActive(false);

            }

            if (stateObj != null)
            {
                stateObj.SetActive(false);

            }
        }

        Character GetChara(uint charaId)
        {
            return PlayerStatus.current.characterList.Find(chara => chara.info.uid == charaId);
        }

        /// <summary>
        /// Needs all five dialog references, or it returns at once; in that case the item was still
        /// applied to PlayerStatus.
        /// </summary>
        IEnumerator PlayItemGetDialog(uint id,int num,bool maxHaveOver)
        {
            if(itemGetDialog != null && itemImage != null && itemText != null && maxHaveOverObj != null && itemButton != null)
            {
                maxHaveOverObj.SetActive(maxHaveOver);

                itemText.text = GetItemText(id, num);

                yield return StartCoroutine(LoadImage(itemImage,GetItemResId(id)));

                yield return StartCoroutine(PlayAnimatorGroupArray(itemGetDialog, true));

                yield return StartCoroutine(WaitPushButton(itemButton));

                yield return StartCoroutine(PlayAnimatorGroupArray(itemGetDialog, false));
            }
        }

        void OnSkipState()
        {
            skipState = true;
        }

        void Start()
        {
            if(stateSkipBoutton != null)
            {
                stateSkipBoutton.onClick.AddListener(OnSkipState);
            }

            if(bossBonusDialog != null)
            {
                // On Yes, goRaid is set and GoRaid is called. Success pushes WalkControl.OnBack as
                // a header state, and failure clears goRaid so RaidBossDisplay can go on.
                bossBonusDialog.onClose.AddListener(dialog =>
                {
                    if(dialog.result == DialogControl.DialogResult.Yes)
                    {
                        goRaid = true;

                        RaidListControl.GoRaid(gameObject,scsess =>
                        {
                            if(scsess)
                            {
                                HeaderControl.PushState(WalkControl.OnBack);
                            }
                            else
                            {
                                goRaid = false;
                            }
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so countTime grows by one
        /// scaled fixed step per physics update.
        /// </summary>
        void FixedUpdate()
        {
            if (playCount)
            {
                countTime += Time.deltaTime;
            }
        }

        /// <summary>
        /// Sets alpha linearly from startRate to endRate over bgFadeTime while keeping the image's
        /// RGB. For example, from 1 to 0 with countTime 0.15 of 0.3 gives alpha 0.5. The end value
        /// is set after the loop so the final alpha is exact.
        /// </summary>
        IEnumerator FadeImage(UnityEngine.UI.Image target, float startRate, float endRate)
        {
            if(target != null)
            {
                playCount = true;
                countTime = 0;

                Color colorBuff = target.color;

                while (countTime < bgFadeTime)
                {
                    colorBuff.a = startRate + (endRate - startRate) * (countTime / bgFadeTime);
                    target.color = colorBuff;

                    yield return null;
                }

                colorBuff.a = endRate;
                target.color = colorBuff;

                playCount = false;

            }
        }

        /// <summary>
        /// Waits until either the button or the header state calls OnPushButton, then removes both
        /// registrations and blocks input again.
        /// </summary>
        IEnumerator WaitPushButton(ButtonAdapter target)
        {
            if (target != null)
            {
                pushButton = false;

                target.onClick.AddListener(OnPushButton);
                HeaderControl.PushState(OnPushButton);
                GameControl.SetBlockObject(null);

                while (!pushButton)
                {
                    yield return null;
                }

                target.onClick.RemoveListener(OnPushButton);
                HeaderControl.RemoveState(OnPushButton);
                GameControl.SetBlockObject(this.gameObject);
            }
        }

        void OnPushButton()
        {
            pushButton = true;
        }

        /// <summary>
        /// Loads a sprite by resource id and activates the image only on success. A resId of 0, a
        /// null operation or a null sprite leaves the image untouched.
        /// </summary>
        IEnumerator LoadImage(UnityEngine.UI.Image target, uint resId)
        {
            if(resId != 0 && target != null)
            {
                LoadAssetOperation ab = AssetBundleManager.LoadAssetAsync(resId, typeof(Sprite));

                if (ab != null)
                {
                    yield return new WaitUntil(ab.IsDone);

                    Sprite sprite = ab.GetAsset<Sprite>();
                    if (sprite == null)
                    {
                        yield break;
                    }

                    target.sprite = sprite;
                    target.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Returns null for id 0 instead of looking it up.
        /// </summary>
        string GetMessage(uint messageId, params object[] args)
        {
            if (messageId == 0)
            {
                return null;
            }

            return MessageManager.Instance.GetMessage(messageId, args);
        }

        /// <summary>
        /// Gives the character's departure action when start is true and its return action
        /// otherwise, or 0 for charaId 0.
        /// </summary>
        uint GetStateCharaAction(uint charaId, bool start)
        {
            if (charaId == 0)
            {
                return 0;
            }

            if (start)
            {
                return DB.Instance.CharacterInfo.get_goout_go(charaId);
            }
            else
            {
                return DB.Instance.CharacterInfo.get_goout_return(charaId);
            }
        }

        /// <summary>
        /// Activates the array before fading in and deactivates it only after fading out, waiting
        /// until no element is still playing. A null or empty array finishes without yielding.
        /// </summary>
        IEnumerator PlayAnimatorGroupArray(CompositeAnimatorGroup[] target, bool fadeIn)
        {
            if (fadeIn)
            {
                SetPlayAnimatorGroupArrayActive(target, true);
            }

            PlayAnimatorGroupArrayFade(target, fadeIn);

            while (IsPlayAnimatorGroupArrayFade(target))
            {
                yield return null;
            }

            if (!fadeIn)
            {
                SetPlayAnimatorGroupArrayActive(target, false);
            }
        }

        void PlayAnimatorGroupArrayFade(CompositeAnimatorGroup[] target, bool fadeIn)
        {
            if (target == null || target.Length == 0)
            {
                return;
            }

            for (int i = 0; i < target.Length; i++)
            {
                if (target[i] == null)
                {
                    continue;
                }

                if (fadeIn)
                {
                    target[i].FadeIn();
                }
                else
                {
                    target[i].FadeOut();
                }
            }
        }

        bool IsPlayAnimatorGroupArrayFade(CompositeAnimatorGroup[] target)
        {
            // True while any non-null element is still playing.
            if (target != null && target.Length > 0)
            {
                for (int i = 0; i < target.Length; i++)
                {
                    if (target[i] != null && target[i].isPlaying.Value)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        void SetPlayAnimatorGroupArrayActive(CompositeAnimatorGroup[] target, bool active)
        {
            if (target == null || target.Length == 0)
            {
                return;
            }

            for (int i = 0; i < target.Length; i++)
            {
                if (target[i] == null)
                {
                    continue;
                }

                target[i].gameObject.SetActive(active);
            }
        }

        uint GetItemResId(uint id)
        {
            return DB.Instance.ItemInfo.get_icon(id);
        }

        string GetItemText(uint id,int num)
        {
            // The item's name message is looked up first and passed, with the count, as arguments
            // to message 12924.
            var buff = GetMessage(DB.Instance.ItemInfo.get_name(id));
            return GetMessage(12924, buff, num);
        }

        void SetCharaPosX(float posX)
        {
            if(charaModel == null)
            {
                return;
            }

            var pos = charaModel.gameObject.transform.position;
            pos.x = posX;
            charaModel.gameObject.transform.position = pos;
        }

        /// <summary>
        /// Interpolates x linearly. For example, startX 0, endX 2, charaMoveTime 0.5 and countTime
        /// 0.25 give x 1. endX is set after the loop so the final position is exact.
        /// </summary>
        IEnumerator MoveCharaPosX(float startX, float endX)
        {
            playCount = true;
            countTime = 0;

            while (countTime < charaMoveTime)
            {
                SetCharaPosX(startX + (endX - startX) * (countTime / charaMoveTime));

                yield return null;
            }

            SetCharaPosX(endX);

            playCount = false;
        }

        /// <summary>
        /// Shows the discovered boss and waits for a new touch or a header skip. It then shows one
        /// bonus dialog per reward and fades out.
        /// </summary>
        IEnumerator RaidBossDisplay()
        {
            if(raidDiscovery == null || bossDisplayObj == null)
            {
                yield break;
            }

            uint bossId = raidDiscovery.raidboss_base_id;

            if (bossImage != null)
            {
                yield return StartCoroutine(LoadImage(bossImage, DB.Instance.RaidBossBase.get_discoveryImage(bossId)));
            }   

            if (bossName != null)
            {
                bossName.text = GetMessage(DB.Instance.RaidBossBase.get_name(bossId));
            }


            if (bossLevel != null)
            {
                // The label is message 9835 followed by the level number.
                bossLevel.text = GetMessage(9835) + raidDiscovery.level.ToString();
            }

            bossDisplayObj.SetActive(true);
            SoundManager.PlaySE(SOUNDSE.Defs.SE_1078);

            if (bossDisplayAnimatorGroup != null)
            {
                bossDisplayAnimatorGroup.FadeIn();

                while (bossDisplayAnimatorGroup.isPlaying.Value)
                {
                    yield return null;
                }

                // The loop ends only on a frame where the previous count is 0 and the current
                // count is not. A finger already down at start (1, 1) must be lifted (1 to 0) and
                // pressed again (0 to 1).
                int touchNum = brivovio.TBinput.GetTouchCount();
                int prevTouchNum = touchNum;

                skipRaidAnimation = false;
                HeaderControl.PushState(OnSkipRaidAnimation);
                GameControl.SetBlockObject(null);

                //初めにタッチしていた状態を無視
                while ((prevTouchNum != 0 || touchNum == 0) && !skipRaidAnimation)
                {
                    yield return null;

                    prevTouchNum = touchNum;
                    touchNum = brivovio.TBinput.GetTouchCount();
                }

                HeaderControl.RemoveState(OnSkipRaidAnimation);
                GameControl.SetBlockObject(this.gameObject);

                if (!raidDiscovery.discovery_rewards.IsNullOrEmpty())
                {
                    for (int i = 0; i < raidDiscovery.discovery_rewards.Count; i++)
                    {
                        // Each reward is set on the icon before its dialog opens, and the loop
                        // waits until the dialog is no longer active.
                        if (bossBonusDialogReward != null)
                        {
                            bossBonusDialogReward.Reward = new Reward((uint)raidDiscovery.discovery_rewards[i].group,
                                                                                    raidDiscovery.discovery_rewards[i].id,
                                                                                    raidDiscovery.discovery_rewards[i].num);
                        }

                        if( bossBonusDialog != null)
                        {
                            GameControl.SetBlockObject(null);

                            bossBonusDialog.Show();

                            while (bossBonusDialog.isActiveAndEnabled)
                            {
                                yield return null;
                            }

                            // After the player answers Yes in the bonus dialog, the Start listener
                            // sets goRaid, and the sequence holds here instead of showing further
                            // rewards or fading out, unless the raid transition fails.
                            while (goRaid)
                            {
                                yield return null;
                            }

                            GameControl.SetBlockObject(this.gameObject);
                        }
                    }

                }

                // Fades out only after every reward dialog has closed.
                bossDisplayAnimatorGroup.FadeOut();

                while (bossDisplayAnimatorGroup.isPlaying.Value)
                {
                    yield return null;
                }
            }

            // Deactivated even when bossDisplayAnimatorGroup is null and no waiting took place.
            bossDisplayObj.SetActive(false);
        }

        void OnSkipRaidAnimation()
        {
            skipRaidAnimation = true;
        }

    }
}
