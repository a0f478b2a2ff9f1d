/*
 * Plays a talk scene with small on-stage characters, a curtain and a spotlight, building on
 * TalkControlBase. Before the scene loads, the static SetStageTalk records the play mode and picks
 * the episode from the selected stage. For each line set, characters that have left are destroyed,
 * the rest are matched against the six character slots of the current talk row, and missing ones
 * are created from sdCharaBase. Line progression waits until every character finishes setup and
 * the curtain has opened. When the talk ends, the curtain closes and the play mode decides the
 * next scene.
 */
using UnityEngine;
using Tiger.Common;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TalkDef = DBaccessor.TalkDef;

//--------------------------------------------------------------------------------
//! \file	SDCharaトーク再生機能
//
//  TalkSDControl.cs
//--------------------------------------------------------------------------------
namespace Tiger.OutGame
{
    public class TalkSDControl : TalkControlBase
    {
        public enum PlayMode
        {
            Non,
            BeforeBattle,
            AfterBattle
        }

        /// <summary>
        /// Static so that it can be set before this component exists; it stays set until OnDestroy
        /// resets it, and Non sends GoToNextScene to Home.
        /// </summary>
        static PlayMode playMode;

        [Header("SDChara Control")]
        public CanvasScaler canvasScaler;
        public GameObject sdCharaStage;
        public GameObject sdCharaBase;

        [Header("Curtain")]
        public GameObject curtain;
        public float curtainWaitTime = 0.3f;
        /// <summary>
        /// Set once the opening coroutine has been started, so that the curtain opens at most once
        /// per scene.
        /// </summary>
        bool curtainOpened = false;
        /// <summary>
        /// Non-null while the curtain is opening; LineSetUpdate holds the base line update until
        /// CurtainOpenCoroutine clears it.
        /// </summary>
        Coroutine curtainOpenCoroutineBuff = null;

        [SerializeField]
        [Header("Spotlight")]
        TalkSpotlight spotlight;

        /// <summary>
        /// Characters currently on stage, in creation order; drawing order comes from their sibling
        /// order under sdCharaStage, not from this list.
        /// </summary>
        List<TalkSDChara> sdCharaList = new List<TalkSDChara>();

        /// <summary>
        /// Both branches read the same selected stage and differ only in which talk column they
        /// take. With Non, episodeId is left as it was.
        /// </summary>
        public static void SetStageTalk(PlayMode mode)
        {
            playMode = mode;

            if (playMode == PlayMode.Non)
            {
                return;
            }

            if (playMode == PlayMode.BeforeBattle)
            {
                uint stageId = Data.Instance.StageSelect.Stage.StageId;
                episodeId = DBaccessor.DB.Instance.StageInfo.get_talkBeforeBattle(stageId);
            }
            else if (playMode == PlayMode.AfterBattle)
            {
                uint stageId = Data.Instance.StageSelect.Stage.StageId;
                episodeId = DBaccessor.DB.Instance.StageInfo.get_talkAfterBattle(stageId);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Clearing the static mode means a later talk scene falls back to Home unless
            // SetStageTalk is called again.
            playMode = PlayMode.Non;
        }

        protected override void AttacthTable(byte[] data)
        {
            DBaccessor.DB.Instance.TalkScriptInfo.attach(data);
        }

        /// <summary>
        /// Returns only the filled slots, keeping each slot number so later reads can address the
        /// same slot. For example, if slots 1 and 4 hold characters, the result is (id, 1) and (id,
        /// 4).
        /// </summary>
        List<CharaIndexData> GetSDCharaDatList(uint id)
        {
            List<CharaIndexData> currentDatlist = new List<CharaIndexData>();

            uint charaId = 0;

            for (int i = 0; i < 6; i++)
            {
                if (GetSDCharaData(id, i, out charaId))
                {
                    currentDatlist.Add(new CharaIndexData(charaId, i));
                }
            }
            return currentDatlist;
        }

        void StartSetupSDCharaData()
        {
            // Iterates backwards because entries are removed during the loop. Characters flagged
            // as out, or whose inOut is MAX or beyond, are destroyed before matching, so they can
            // never be matched to the new row.
            for (int i = sdCharaList.Count - 1; i >= 0; i--)
            {
                if (sdCharaList[i].outFlag
                    || sdCharaList[i].inOut >= TalkDef.TalkSDCharaInOut.MAX)
                {
                    GameObject obj = sdCharaList[i].gameObject;
                    sdCharaList.Remove(sdCharaList[i]);
                    Destroy(obj);
                    continue;
                }
                sdCharaList[i].PrepareSetDat();
            }

            // Matching runs only after every surviving character has been prepared for new data.
            UpdateSDCharaData();
        }

        void UpdateSDCharaData()
        {
            var currentDatlist = GetSDCharaDatList(talkId);

            int listIndex;

            // 生き残るキャラ
            for (int i = 0; i < sdCharaList.Count; i++)
            {
                // sdCharaListのcharaIdがcurrentDatlistに存在するか
                if (ExistSDCharaList(sdCharaList[i].charaId, currentDatlist, out listIndex))
                {
                    // Each matched row entry is removed, so it is used at most once and is not
                    // created again below. On-stage characters with no match get no new data here.
                    sdCharaList[i].SetNextData(talkId, currentDatlist[listIndex].index);
                    currentDatlist.Remove(currentDatlist[listIndex]);
                    continue;
                }
            }

            // 新たに追加するキャラ
            for (int i = 0; i < currentDatlist.Count; i++)
            {
                // Whatever remains in the row has no on-stage character with that id, so a new
                // instance is created for it.
                AddSDCharaData(currentDatlist[i]);
            }

            // Runs after creation, so newly added characters can also be brought to the front.
            MakeSelectCharaFrontRow();
        }

        void AddSDCharaData(CharaIndexData data)
        {
            // New characters are appended to the list and become the last child of the stage.
            GameObject obj = Instantiate(sdCharaBase, sdCharaStage.transform);
            TalkSDChara sdChara = obj != null ? obj.GetComponent<TalkSDChara>() : null;

            if (sdChara != null)
            {
                sdChara.SetStartData(talkId, data.index, spotlight);
                sdCharaList.Add(sdChara);
            }
        }

        void MakeSelectCharaFrontRow()
        {
            for (int i = 0; i < sdCharaList.Count; i++)
            {
                // Every on-stage character whose id equals the row's selected character becomes
                // the last sibling, and later UI siblings draw over earlier ones.
                if (sdCharaList[i].charaId != GetCharaId(talkId))
                {
                    continue;
                }
                sdCharaList[i].gameObject.transform.SetAsLastSibling();
            }
        }

        /// <summary>
        /// An empty or null list counts as finished, so the curtain and the lines do not wait when
        /// no character is on stage.
        /// </summary>
        bool IsEndCharaSetup()
        {
            if (sdCharaList.IsNullOrEmpty() == false)
            {
                for (int i = 0; i < sdCharaList.Count; i++)
                {
                    if (sdCharaList[i].IsEndSetup() == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Pairs a character id with the slot number (0 to 5) it came from in the talk row.
        /// </summary>
        struct CharaIndexData
        {
            public uint charaUid;
            public int index;

            public CharaIndexData(uint setUid, int setIndex)
            {
                charaUid = setUid;
                index = setIndex;
            }
        }

        /// <summary>
        /// Returns the first entry with that id.
        /// </summary>
        bool ExistSDCharaList(uint charaId, List<CharaIndexData> list, out int out_index)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].charaUid == charaId)
                {
                    out_index = i;
                    return true;
                }
            }

            // Zero here does not refer to an entry; callers must check the return value first.
            out_index = 0;
            return false;
        }

        /// <summary>
        /// Called from OnAllEnd. While this object is blocked, no scene change happens.
        /// </summary>
        protected override void GoToNextScene()
        {
            if (GameControl.IsBlocked(this.gameObject))
            {
                return;
            }

            switch (playMode)
            {
                case PlayMode.BeforeBattle:
                    GoToButtle();
                    break;
                case PlayMode.AfterBattle:
                    GotoStageSelect();
                    break;
                default:
                    GameControl.GotoScene("Home", true, false, false,
                        HeaderControl.StaminaType.Stamina, 1u);
                    break;
            }
        }

        /// <summary>
        /// Only a stage that exists and is not a story stage goes to Battle; story stages and a
        /// missing stage go to stage select.
        /// </summary>
        void GoToButtle()
        {
            Stage stage = Data.Instance.StageSelect.Stage;

            if (stage != null
                && !stage.IsStory)
            {
                GameControl.GotoScene("Battle", false);
                return;
            }
            GotoStageSelect();
        }

        // ステージ選択へ
        void GotoStageSelect()
        {
            Stage stage = Data.Instance.StageSelect.Stage;

            GameControl.GotoScene("StageSelect_002", true, true, false,
                HeaderControl.StaminaType.Stamina, 10000u, 10386u, true);
        }

        /// <summary>
        /// Walks the talk chain from talkId through GetNextTalkId until it reaches 0, and collects
        /// each distinct non-zero SE id from the character emotions. For example, rows A → B → 0
        /// yielding [5, 7] and [7] give [5, 7]. Each collected id is then passed to
        /// sound.SetupGroup.
        /// </summary>
        protected override IEnumerator LoadSound()
        {
            yield return base.LoadSound();

            // 指定音再生

            if (talkId != 0 && sound != null)
            {
                List<uint> emotionSEBuff = new List<uint>();

                for (uint id = talkId; id != 0; id = GetNextTalkId(id))
                {
                    var currentEmotionSEList = GetEmotionSEList(id);

                    if (currentEmotionSEList.IsNullOrEmpty())
                    {
                        continue;
                    }

                    for (int i = 0; i < currentEmotionSEList.Count; i++)
                    {
                        // The duplicate check runs against ids gathered from earlier rows as well,
                        // so an id is added only once for the whole chain.
                        if (currentEmotionSEList[i] == 0 || emotionSEBuff.Exists(data => { return data == currentEmotionSEList[i]; }))
                        {
                            continue;
                        }
                        emotionSEBuff.Add(currentEmotionSEList[i]);
                    }
                }

                if (emotionSEBuff.IsNullOrEmpty() == false)
                {
                    for (int i = 0; i < emotionSEBuff.Count; i++)
                    {
                        if (emotionSEBuff[i] == 0)
                        {
                            continue;
                        }

                        sound.SetupGroup((int)emotionSEBuff[i]);
                    }
                }
            }
        }

        /// <summary>
        /// For each filled character slot in one talk row, reads the slot's emotion id and maps it
        /// to an SE id through TalkDef.
        /// </summary>
        List<uint> GetEmotionSEList(uint tableId)
        {
            List<uint> emotionList = new List<uint>();

            var currentDatlist = GetSDCharaDatList(tableId);

            for (int i = 0; i < currentDatlist.Count; i++)
            {
                uint emotionId;
                // An emotion id of 0 means the slot has no emotion, so nothing is looked up for
                // it.
                emotionId = DBaccessor.DB.Instance.TalkScriptInfo.get_CharaData_Emotion(tableId, currentDatlist[i].index);

                if (emotionId == 0)
                {
                    continue;
                }

                uint id = DBaccessor.DB.Instance.TalkDef.get_se(emotionId);

                // Emotions whose SE id is 0 are dropped. Duplicates are checked on the SE id, and
                // the SE id is what gets added.
                if (id == 0 ||
                    emotionList.Exists(data => { return data == id; }))
                {
                    continue;
                }
                emotionList.Add(id);
            }
            return emotionList;
        }

        /// <summary>
        /// The base setup runs first, and character setup runs after it.
        /// </summary>
        protected override void LineSetSetup()
        {
            base.LineSetSetup();

            // Skip mode does not open the curtain and leaves curtainOpened false, so the first
            // later line set in another mode opens it.
            if (curtainOpened == false && waitMode != WaitMode.Skip)
            {
                curtainOpenCoroutineBuff = StartCoroutine(CurtainOpenCoroutine());
                curtainOpened = true;
            }

            // 立ち絵設定
            StartSetupSDCharaData();
        }

        /// <summary>
        /// Both gates must clear before the base class advances the line: every character has
        /// finished setup, and the curtain has opened.
        /// </summary>
        protected override void LineSetUpdate()
        {
            if (IsEndCharaSetup() == false)
            {
                return;
            }

            if (curtainOpenCoroutineBuff != null)
            {
                return;
            }

            base.LineSetUpdate();
        }

        /// <summary>
        /// Waits for character setup, then for curtainWaitTime, then plays animation group "2" and
        /// hides the curtain.
        /// </summary>
        IEnumerator CurtainOpenCoroutine()
        {
            if (curtain != null)
            {
                while (IsEndCharaSetup() == false)
                {
                    yield return null;
                }

                // 幕が開く判定
                yield return new WaitForSeconds(curtainWaitTime);
                yield return StartCoroutine(PlayCurtainAnime("2"));
                curtain.SetActive(false);
            }

            // Cleared even when there is no curtain, so LineSetUpdate never stays blocked.
            curtainOpenCoroutineBuff = null;
        }

        /// <summary>
        /// Queued spotlight changes from characters are applied here, after the base text setup.
        /// </summary>
        protected override void TextDisplaySetup()
        {
            base.TextDisplaySetup();

            // スポットライト設定
            spotlight.UpdateSpotlight();
        }

        /// <summary>
        /// Auto-advance also waits while any on-stage character is playing.
        /// </summary>
        protected override bool IsWaitAuto()
        {
            return IsCharaWait() || base.IsWaitAuto();
        }

        bool IsCharaWait()
        {
            for (int i = 0; i < sdCharaList.Count; i++)
            {
                if (sdCharaList[i].IsPlay())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Scene navigation runs once playback has fully ended.
        /// </summary>
        protected override void OnAllEnd()
        {
            // 再生終了

            GoToNextScene();
        }

        /// <summary>
        ///  終了処理のコルーチン
        /// </summary>
        /// <returns>コルーチン</returns>
        protected override IEnumerator EndCoroutine()
        {
            // 幕が閉じる判定
            if (curtain != null)
            {
                // The curtain is activated again because CurtainOpenCoroutine hid it, then group
                // "3" plays and the wait follows.
                curtain.SetActive(true);
                yield return StartCoroutine(PlayCurtainAnime("3"));
                yield return new WaitForSeconds(curtainWaitTime);
            }

            // The base end runs only after the curtain has closed.
            yield return StartCoroutine(base.EndCoroutine());
            // endCor is cleared after the base end coroutine has completed.
            endCor = null;
        }

        /// <summary>
        /// Restarts every child CompositeAnimator in the given group, then waits for each in turn.
        /// Because all of them start together, the total wait equals the longest one. If no group
        /// matches, it ends without yielding.
        /// </summary>
        IEnumerator PlayCurtainAnime(string target)
        {
            if (curtain == null)
            {
                yield break;
            }

            var anime = curtain.GetComponentsInChildren<CompositeAnimator>();

            if (anime.Length == 0)
            {
                yield break;
            }

            List<CompositeAnimator> animeBuff = new List<CompositeAnimator>();

            for (int i = 0; i < anime.Length; i++)
            {
                if (anime[i].group == target)
                {
                    anime[i].Replay();
                    animeBuff.Add(anime[i]);
                }
            }

            for (int i = 0; i < animeBuff.Count; i++)
            {
                while (animeBuff[i].IsPlaying())
                {
                    yield return null;
                }
            }
        }

        protected override uint GetNextTalkId(uint id)
        {
            return DBaccessor.DB.Instance.TalkScriptInfo.get_NextId(id);
        }

        protected override uint GetCharaId(uint id)
        {
            return DBaccessor.DB.Instance.TalkScriptInfo.get_SelectCharaId(id);
        }

        protected override uint GetNameId(uint id)
        {
            return DBaccessor.DB.Instance.TalkScriptInfo.get_Name(id);
        }

        protected override uint GetTalkTextId(uint id)
        {
            return DBaccessor.DB.Instance.TalkScriptInfo.get_Text(id);
        }

        protected override string GetText(uint messageId)
        {
            // An id of 0 means the row has no message, so null is returned.
            if (messageId == 0)
            {
                return null;
            }

            // The id is narrowed to ushort for the message lookup.
            return Message.MessageManager.Instance.GetMessage((ushort)messageId);
        }

        protected override bool GetBatchDisplay(uint id)
        {
            // Any non-zero column value means true.
            return DBaccessor.DB.Instance.TalkScriptInfo.get_batchDisplay(id) == 0 ? false : true;
        }

        protected override WindowState GetWindowControl(uint id)
        {
            // The raw table value is cast straight to the enum with no range check.
            return (WindowState)DBaccessor.DB.Instance.TalkScriptInfo.get_TextWindow(id);
        }

        protected override WaitMode GetWaitMode(uint id)
        {
            return (WaitMode)DBaccessor.DB.Instance.TalkScriptInfo.get_PageFeed(id);
        }

        protected override uint GetBGMId(uint id)
        {
            return DBaccessor.DB.Instance.TalkScriptInfo.get_bgmId(id);
        }

        protected override float GetBGMWait(uint id)
        {
            return DBaccessor.DB.Instance.TalkScriptInfo.get_bgmWait(id);
        }

        /// <summary>
        /// Each talk row has three SE slots, read by index through GetSEId, GetSEWait and
        /// GetSEContinue.
        /// </summary>
        protected override uint GetSEIdNum()
        {
            return 3;
        }

        protected override uint GetSEId(uint id, int index)
        {
            return DBaccessor.DB.Instance.TalkScriptInfo.get_se_id(id, index);
        }

        protected override float GetSEWait(uint id, int index)
        {
            return DBaccessor.DB.Instance.TalkScriptInfo.get_se_wait(id, index);
        }

        protected override bool GetSEContinue(uint id, int index)
        {
            return DBaccessor.DB.Instance.TalkScriptInfo.get_se_Continue(id, index) == 0 ? false : true;
        }

        /// <summary>
        /// Each row also has three stop-SE slots.
        /// </summary>
        protected override uint GetStopSEIdNum()
        {
            return 3;
        }

        protected override uint GetStopSEContinue(uint id, int index)
        {
            return DBaccessor.DB.Instance.TalkScriptInfo.get_StopSE(id, index);
        }

        protected override float GetFadeTime(uint id)
        {
            if (id == 0)
            {
                return 0;
            }
            return DBaccessor.DB.Instance.TalkScriptInfo.get_FadeTime(id);
        }

        /// <summary>
        /// All four channels are overwritten from the row, so the Color.clear start value does not
        /// remain.
        /// </summary>
        protected override Color GetFadeColor(uint id)
        {
            Color color = Color.clear;

            color.r = DBaccessor.DB.Instance.TalkScriptInfo.get_FadeColor_R(id);
            color.g = DBaccessor.DB.Instance.TalkScriptInfo.get_FadeColor_G(id);
            color.b = DBaccessor.DB.Instance.TalkScriptInfo.get_FadeColor_B(id);
            color.a = DBaccessor.DB.Instance.TalkScriptInfo.get_FadeColor_A(id);

            return color;
        }

        protected override int GetShakeId(uint id)
        {
            return DBaccessor.DB.Instance.TalkScriptInfo.get_shakeId(id);
        }

        protected override float GetShakeWait(uint id)
        {
            return DBaccessor.DB.Instance.TalkScriptInfo.get_shakeWait(id);
        }

        protected override uint GetBGId(uint id)
        {
            return DBaccessor.DB.Instance.TalkScriptInfo.get_BGResId(id);
        }

        /// <summary>
        /// A character id of 0 marks an empty slot.
        /// </summary>
        bool GetSDCharaData(uint id, int charaIndex, out uint out_uid)
        {
            out_uid = DBaccessor.DB.Instance.TalkScriptInfo.get_CharaData_CharaId(id, charaIndex);

            if (out_uid == 0)
            {
                return false;
            }

            return true;
        }
    }
}
