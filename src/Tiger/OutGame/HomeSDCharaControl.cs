/*
 * Places small home-screen characters into scene slots for one place, keeps which characters
 * appear where in local save data, and limits their speech bubbles and 3D talks. Load starts a
 * coroutine that loads player data and talk text and then calls SetSDChara. SetSDChara may redraw
 * the per-place rosters for every place with a weighted random draw, lays this place's roster into
 * slots, and picks which characters may offer a 3D talk. The static members read and write only
 * LocalSaveData and database tables, so the rosters are shared across places. Once every placed
 * character reports setup end, setup becomes true and Update, Talk and Talk3D start acting.
 */
using Message;
using System;
using System.Collections;
using System.Collections.Generic;
using Caltenex.WebNetwork;
using Tiger.Common;
using UnityEngine;
using brivovio;

namespace Tiger.OutGame
{
    public class HomeSDCharaControl : MonoBehaviour
    {
        /// <summary>
        /// One place's saved roster: setIndex holds the Place ordinal it belongs to, and charaList
        /// holds the characters drawn for that place.
        /// </summary>
        [Serializable]
        public class SDCharaSetDataList
        {
            public uint setIndex;
            public List<SDCharaSetData> charaList;
        }

        /// <summary>
        /// A drawn character in saved form. index stays -1 until a slot is chosen; after that it is
        /// the slot's position in GetHomeCharaList order. pickUpId is the pick-up table row, or 0
        /// when no row matched.
        /// </summary>
        [Serializable]
        public class SDCharaSetData
        {
            public int index;
            public int pickUpId;
            public uint charaId;
        }

        /// <summary>
        /// Slots that are filled together when setGroup is used. setChara marks the groups that
        /// also take leftover characters in the second filling pass, where their last slot may be
        /// used as well.
        /// </summary>
        [Serializable]
        public class SDCharaGroup
        {
            public HomeSDChara[] chara;
            public bool setChara { get; set; }
        }

        /// <summary>
        /// Pairs a slot with its position in GetHomeCharaList order; that position is the value
        /// saved into SDCharaSetData.index.
        /// </summary>
        private class SDCharaInfo
        {
            public int index;
            public HomeSDChara chara;
        }

        /// <summary>
        /// One row of the draw table. weight is the pick-up rate, or 1 when no pick-up row matched;
        /// pickUpId is carried into the saved roster.
        /// </summary>
        private class WeightData
        {
            public uint charaId;
            public float weight;
            public int pickUpId;
        }

        /// <summary>
        /// Date parts copied from a pick-up table row; IsPickUp treats a negative part as
        /// unspecified.
        /// </summary>
        public class DateData
        {
            public DateData(int setYear, int setMonth, int setDay, int setHour, int setMinute)
            {
                year   = setYear;
                month  = setMonth;
                day    = setDay;
                hour   = setHour;
                minute = setMinute;
            }

            public int year;
            public int month;
            public int day;
            public int hour;
            public int minute;
        }

        /// <summary>
        /// The ordinals double as setIndex in save data. Max is not a place; it is the place count
        /// used to split characters between places and to bound the loop in ResetSDChara.
        /// </summary>
        public enum Place
        {
            School,
            ShoppingMall,
            TouristOffice,
            Max,
        }
        public Place setPlace;
        public GameObject sdBalloonCanvas;
        public GameObject sdBalloon;
        public Home3DTalkControl talk3DControl;
        public GameObject curtainObj;
        public CompositeAnimatorGroup curtainAnimatorGroup;
        public SDCharaGroup[] setGroup;
        /// <summary>
        /// Indices into setGroup that are tried in order before a random group is chosen;
        /// GetSDCharaGroup consumes one entry per group selection.
        /// </summary>
        public int[] setGroupPriorityId;

        /// <summary>
        /// Last seen 3D talk state, so updateStop is pushed to the characters only when the state
        /// changes.
        /// </summary>
        private bool prev3DTalkPlaying = false;


        /// <summary>
        /// Every slot given a character during this load, including mihoSDChara's slot; it is
        /// refilled by SetSDChara.
        /// </summary>
        private List<HomeSDChara>   sdCharaList                = new List<HomeSDChara>();

        /// <summary>
        /// Fraction of Screen.width a single touch must move before it counts as a drag.
        /// </summary>
        public float touchRangeRate;
        private bool prevTouch;
        private float touchRange;
        private Vector2 beginTouchPos;
        /// <summary>
        /// Latched true once the current touch becomes a drag or a multi-touch, and reset only when
        /// all fingers lift.
        /// </summary>
        public bool touchMoveFlag { get; private set; }

        /// <summary>
        /// Cap on how many characters may offer a 3D talk at once, read from a CommonKeyValue key
        /// in SetupCoroutine.
        /// </summary>
        private int can3DTalkCharaMax;
        /// <summary>
        /// Character ids that currently hold one of the can3DTalkCharaMax places; Talk3D frees a
        /// place by removing its id.
        /// </summary>
        private List<uint> can3DTalkCharaList = new List<uint>();

        /// <summary>
        /// ランダムなキャラの座標情報をRectTransformで返す
        /// </summary>
        /// <returns>ランダムなキャラのRectTransform</returns>
        public RectTransform GetRandomCharaRectTransform()
        {
            // Returns null before setup or when no character was placed; otherwise returns a
            // uniformly random placed character.
            if (setup && !sdCharaList.IsNullOrEmpty())
            {
                int index = UnityEngine.Random.Range(0, sdCharaList.Count);
                return sdCharaList[index].gameObject.GetComponent<RectTransform>();
            }

            return null;
        }

        private void Start()
        {
            setup = false;

            // Computed once at start, so later screen size changes are not picked up; for example,
            // a rate of 0.05 on a 1080-wide screen gives 54 pixels.
            touchRange = touchRangeRate * Screen.width;

            if (curtainObj != null)
            {
                curtainObj.SetActive(true);
            }
        }

        /// <summary>
        /// False until SetupCoroutine has placed the characters, waited for them and started the
        /// curtain fade; most public calls return early while it is false.
        /// </summary>
        public bool setup
        {
            get;
            protected set;
        }

        /// <summary>
        /// Must be called from outside, because Start only resets state and never starts setup
        /// itself.
        /// </summary>
        public void Load()
        {
            StartCoroutine(SetupCoroutine());
        }

        private IEnumerator SetupCoroutine()
        {
            setup = false;

            // Player data must be loaded first, because Can3DTalk and GetCharaData read
            // PlayerStatus.current.characterList.
            yield return PlayerStatus.current.LoadData();

            can3DTalkCharaMax = DBaccessor.DB.Instance.CommonKeyValue.get_value_int(19006u);

            //SDセリフ
            yield return MessageManager.Instance.LoadGroup(DBaccessor.MESSAGEGROUP.Defs.TalkText);

            SetSDChara();

            // Waits one frame at a time until every placed character reports its own setup as
            // finished.
            while (!IsSetEndSDChara())
            {
                yield return null;
            }

            if (curtainAnimatorGroup != null)
            {
                curtainAnimatorGroup.FadeIn(false);
            }

            setup = true;
        }

        private void OnDestroy()
        {
            //SDセリフ
            MessageManager.Instance.UnloadGroup(DBaccessor.MESSAGEGROUP.Defs.TalkText);
        }

        private void Update()
        {
            if (!setup)
            {
                return;
            }

            // Touch tracking runs even when there is no 3D talk control.
            TouchMoveFlagUpdate();

            if (talk3DControl == null)
            {
                return;
            }

            // While a 3D talk plays, every placed character gets updateStop set to true; when the
            // talk ends, they get false.
            bool nowTalking = talk3DControl.IsPlaying();
            if (prev3DTalkPlaying != nowTalking)
            {
                for (int i = 0; i < sdCharaList.Count; i++)
                {
                    if (sdCharaList[i] == null)
                    {
                        continue;
                    }
                    sdCharaList[i].updateStop = nowTalking;
                }
                prev3DTalkPlaying = nowTalking;
            }
        }

        private void TouchMoveFlagUpdate()
        {
            // With no touch, the drag state resets so that the next touch starts fresh.
            int touchCount = TBinput.GetTouchCount();
            if (touchCount == 0)
            {
                prevTouch      = false;
                touchMoveFlag  = false;
                return;
            }

            // Any multi-touch counts as a drag at once.
            if (2 <= touchCount)
            {
                touchMoveFlag = true;
                return;
            }

            Vector2 touchPos = Vector2.zero;
            TBinput.GetTouchPosition(0, ref touchPos);

            // The first frame of a touch records its start point; later frames measure the
            // distance from that point.
            if (!prevTouch)
            {
                beginTouchPos = touchPos;
            }

            // Once the distance exceeds touchRange the flag stays true, even if the finger moves
            // back, until the touch ends.
            if ((touchPos - beginTouchPos).magnitude > touchRange)
            {
                touchMoveFlag = true;
            }

            prevTouch = true;
        }

        /// <summary>
        /// Creates a new balloon under sdBalloonCanvas on each call and fills in its text; returns
        /// null before setup or when the prefab has no SDBalloonControl.
        /// </summary>
        public SDBalloonControl Talk(GameObject talker, uint talkId, float time)
        {
            if (!setup || sdBalloonCanvas == null || sdBalloon == null)
            {
                return null;
            }

            var newSdBalloon = Instantiate(sdBalloon, sdBalloonCanvas.transform, false);

            var sdBallonCtl = newSdBalloon != null ? newSdBalloon.GetComponent<SDBalloonControl>() : null;

            if (sdBallonCtl != null)
            {
                // GetTalkText returns null when the talk id or its message id is 0.
                sdBallonCtl.SetText(talker, GetTalkText(talkId), time);
            }

            return sdBallonCtl;
        }

        /// <summary>
        /// True when target is a placed character's object or lies anywhere below it.
        /// </summary>
        public bool IsSDChara(GameObject target)
        {
            if (sdCharaList.IsNullOrEmpty())
            {
                return false;
            }

            for (int i = 0; i < sdCharaList.Count; i++)
            {
                if (sdCharaList[i] == null)
                {
                    continue;
                }
                // Transform.IsChildOf also returns true when target is the character's own
                // transform.
                if (!target.transform.IsChildOf(sdCharaList[i].gameObject.transform))
                {
                    continue;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Needs the character in the player's list and in a saved roster, limited to the place
        /// whose ordinal is checkId when checkId is 0 or more. It also needs at least
        /// GetTouchInterval minutes since the last touch.
        /// </summary>
        public static bool Can3DTalk(uint charaId, int checkId = -1)
        {
            Character characterData = GetCharaData(charaId);

            if (characterData == null || GetSDCharaSetData(charaId, checkId) == null)
            {
                return false;
            }

            DateTime nowTime     = Utility.NowServerDateTime();
            DateTime lastTalkAt  = Caltenex.WebNetwork.Utility.ToLocalTime(characterData.data.last_touch_at);
            TimeSpan passedTime  = nowTime - lastTalkAt;

            // For example, with an interval of 60, a last touch at 10:00 and a current time of
            // 10:45, 45 minutes have passed, so the result is false.
            return passedTime.TotalMinutes >= GetTouchInterval();
        }

        private static Character GetCharaData(uint charaId)
        {
            // Returns null when the player's character list is null or empty.
            return !PlayerStatus.current.characterList.IsNullOrEmpty() ?
                PlayerStatus.current.characterList.Find(a => a != null && a.info.uid == charaId) : null;
        }

        /// <summary>
        /// Hands out at most can3DTalkCharaMax display places. A character that already holds one
        /// keeps it; a new character gets one only while the list is below the cap.
        /// </summary>
        public bool CanTouchDisplay(uint charaId)
        {
            if (!Can3DTalk(charaId))
            {
                return false;
            }

            if(can3DTalkCharaList.Exists(a => a == charaId))
            {
                return true;
            }

            if (can3DTalkCharaList.Count >= can3DTalkCharaMax)
            {
                return false;
            }

            can3DTalkCharaList.Add(charaId);
            return true;
        }

        public void Talk3D(uint charaId, uint talkId, uint talkPlace)
        {
            // Checks for any place first; the place-specific check below then makes sure the
            // character belongs to this place's roster.
            if (!setup || talkId == 0 || talk3DControl == null || !Can3DTalk(charaId))
            {
                return;
            }

            SDCharaSetData sdCharaSetData = GetSDCharaSetData(charaId, (int)setPlace);
            if (sdCharaSetData == null)
            {
                return;
            }

            // Frees this character's display place so that CanTouchDisplay can give it to another
            // character.
            can3DTalkCharaList.Remove(charaId);

            talk3DControl.Play(charaId, talkId, talkPlace);
        }

        /// <summary>
        /// Order matters. The save is loaded, the rosters are refreshed when due, this place's
        /// roster is laid out, and only then are the 3D talk candidates drawn from the placed
        /// characters.
        /// </summary>
        private void SetSDChara()
        {
            LocalSaveData.Load();

            if (sdCharaList == null)
            {
                return;
            }

            // Slots from an earlier load are dropped; the SetHomeSDChara calls below add the new
            // ones.
            sdCharaList.Clear();

            bool isReset = ResetSDChara();

            bool isSave = LoadSDCharaSet();

            if (!sdCharaList.IsNullOrEmpty())
            {
                // Candidates are the placed characters with an assigned character that pass
                // Can3DTalk for any place.
                List<HomeSDChara> can3DTalkCharaBuff = sdCharaList.FindAll(a => a.hasChara && Can3DTalk(a.charaId));
                // Draws without replacement; for example, a cap of 2 with 5 candidates marks 2
                // random ones, and 1 candidate marks only 1.
                for (uint i = 0; i < can3DTalkCharaMax; i++)
                {
                    if (can3DTalkCharaBuff.IsNullOrEmpty())
                    {
                        break;
                    }

                    HomeSDChara marking = can3DTalkCharaBuff[UnityEngine.Random.Range(0, can3DTalkCharaBuff.Count)];
                    can3DTalkCharaList.Add(marking.charaId);
                    can3DTalkCharaBuff.Remove(marking);
                }
            }

            // Writes the save only when the rosters were redrawn or slot positions were newly
            // assigned.
            if (isReset || isSave)
            {
                LocalSaveData.Save();
            }
        }

        /// <summary>
        /// SDCharaSetDataListの再設定
        /// </summary>
        public static bool ResetSDChara()
        {
            //SDCharaSetDataListDataの中身に問題はないか調べる
            if (!CheckTime() && LocalSaveData.Instance.sdCharaSetDataList != null)
            {
                // Keeps the existing rosters unless the refresh time has passed or no rosters
                // exist yet.
                return false;
            }

            // The list is emptied before the draw, so the "already placed" test in CanSetChara
            // finds nothing, and only the default-image test filters characters.
            LocalSaveData.Instance.sdCharaSetDataList = new List<SDCharaSetDataList>();
            // The time stamp that CheckTime compares against on later loads.
            LocalSaveData.Instance.sdCharaSetDataUpdate = Utility.NowServerUnixTime();

            List<WeightData> weightTable = CreateWeightTable();
            if (weightTable == null)
            {
                return false;
            }

            // The share for each place is taken from the full count before any character is drawn.
            uint allCharaNum = (uint)weightTable.Count;

            for (uint i = 0; i < (int)Place.Max; i++)
            {
                List<SDCharaSetData> charaListBuff = new List<SDCharaSetData>();

                // For example, 7 eligible characters over 3 places give 3 per place, so the last
                // place may get fewer or none.
                uint setCharaMax = GetSetCharaMax(allCharaNum);
                for (int j = 0; j < setCharaMax; j++)
                {
                    if (weightTable.Count == 0)
                    {
                        break;
                    }

                    // Weighted draw without replacement: the drawn row is removed below, so a
                    // character lands in at most one place.
                    int index = GetRandomIndex(weightTable);
                    if (index < 0)
                    {
                        continue;
                    }

                    AddSDCharaSetData(charaListBuff, weightTable[index].charaId, weightTable[index].pickUpId);
                    weightTable.Remove(weightTable[index]);
                }

                // For the first place, character id 1 is added after the weighted draws if it was
                // not drawn anywhere yet.
                if (i == 0)
                {
                    WeightData mihoBuff = weightTable.Find(chara => chara.charaId == 1);
                    if (mihoBuff != null)
                    {
                        AddSDCharaSetData(charaListBuff, mihoBuff.charaId, mihoBuff.pickUpId);
                        weightTable.Remove(mihoBuff);
                    }
                }

                // An empty roster is not stored, so a place can end up with no entry at all.
                SetSDCharaToSaveData(charaListBuff, i);
            }

            return true;
        }

        /// <summary>
        /// SDCHARA_SETDATAのリストに要素を追加
        /// </summary>
        /// <param name="charaId">Class定義キャラクターのUid</param>
        private static void AddSDCharaSetData(List<SDCharaSetData> target, uint charaId, int pickUpId)
        {
            // A null target list is ignored.
            if (target == null)
            {
                return;
            }

            SDCharaSetData addData  = new SDCharaSetData();
            // -1 marks the entry as unplaced; LoadSDCharaSet checks for it to decide on a random
            // layout.
            addData.index      = -1;
            addData.charaId    = charaId;
            addData.pickUpId   = pickUpId;
            target.Add(addData);
        }

        /// <summary>
        /// SDキャラ選択の重み付けテーブルの作成
        /// </summary>
        /// <returns>作成した重み付けテーブル</returns>
        private static List<WeightData> CreateWeightTable()
        {
            List<WeightData> weightTable = new List<WeightData>();

            DateTime nowTime = Utility.NowServerDateTime();

            // Walks every row of the character table; only the characters that pass CanSetChara
            // get a row in the draw table.
            uint characterTableSize = DBaccessor.DB.Instance.CharacterInfo.GetSize();
            for (int i = 0; i < characterTableSize; i++)
            {
                uint characterUId = DBaccessor.DB.Instance.CharacterInfo.GetData(i).uid;

                if (!CanSetChara(characterUId))
                {
                    continue;
                }

                WeightData weightBuff   = new WeightData();
                weightBuff.charaId      = characterUId;
                // Also stores in pickUpId the pick-up row that supplied the rate, if any row did.
                weightBuff.weight       = GetAppearCharaRate(characterUId, nowTime, ref weightBuff.pickUpId);

                weightTable.Add(weightBuff);
            }

            return weightTable;
        }

        /// <summary>
        /// テーブルから重み付けされた乱数を渡す
        /// </summary>
        /// <param name="weightTable">重み付けされたテーブル</param>
        /// <returns>引いた行番号</returns>
        private static int GetRandomIndex(List<WeightData> weightTable)
        {
            // Returns -1 for an empty table; ResetSDChara skips that draw.
            if (weightTable.IsNullOrEmpty())
            {
                return -1;
            }

            // Sums all weights so that a single random value can pick a row in proportion to its
            // weight.
            float maxWeight = 0f;
            for(int i = 0;i < weightTable.Count;i++)
            {
                maxWeight += weightTable[i].weight;
            }

            float randWeight = UnityEngine.Random.Range(0f, maxWeight);

            int result = -1;
            // Walks the rows, subtracting each weight until the remainder fits; for example, with
            // weights 1, 2, 1 and a draw of 2.5, the first row leaves 1.5, which the second row's
            // weight 2 covers, so index 1 is returned.
            for (int i = 0; i < weightTable.Count; i++)
            {
                if (weightTable[i].weight >= randWeight)
                {
                    result = i;
                    break;
                }
                randWeight -= weightTable[i].weight;
            }

            return result;
        }

        /// <summary>
        /// SDでセットできるキャラか調べる
        /// </summary>
        /// <param name="charaId">調べるキャラクターのUID</param>
        /// <returns>セットできる場合true</returns>
        private static bool CanSetChara(uint charaId)
        {
            // When no set data can be loaded at all, every character is allowed.
            if(!LoadSetData())
            {
                return true;
            }

            //設定が外され(255Cos)の場合
            if (DBaccessor.DB.Instance.CharacterInfo.get_default_home_sd_image(charaId) == 0)
            {
                // A default home image of 0 excludes the character.
                return false;
            }

            //すでに場に出ているかの判定
            return !LocalSaveData.Instance.sdCharaSetDataList.Exists(target => !target.charaList.IsNullOrEmpty() &&
                                                                        target.charaList.Exists(a => a.charaId == charaId));
        }

        /// <summary>
        /// ロードされたSDのセットデータが存在するかどうか
        /// </summary>
        /// <returns>存在したらtrue</returns>
        private static bool LoadSetData()
        {
            // Reloads the save once when the list is missing; false means there is still no roster
            // data after that.
            if(LocalSaveData.Instance.sdCharaSetDataList == null)
            {
                LocalSaveData.Load();
                if (LocalSaveData.Instance.sdCharaSetDataList == null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 配置人数を渡す(一場所あたり)
        /// </summary>
        /// <param name="charaNum">予定キャラ人数</param>
        /// <returns>場所あたりの配置人数</returns>
        private static uint GetSetCharaMax(uint charaNum)
        {
            // Ceiling division by the place count; for example, 7 / 3 gives 2, and since 2 * 3 = 6
            // is less than 7, the result is 3.
            uint divNum = charaNum / (uint)Place.Max;
            if (divNum * (uint)Place.Max < charaNum)
            {
                divNum += 1;
            }

            return divNum;
        }

        #region チェック系
        /// <summary>
        /// SDCharaSetDataListの存続時間確認
        /// </summary>
        /// <returns> 更新を行う場合はTrue、行わない場合はFalse </returns>
        private static bool CheckTime()
        {
            DateTime nowTime = Utility.NowServerDateTime();
            // The saved Unix time from ResetSDChara, converted to local time for comparison with
            // the server time.
            DateTime saveTime = Caltenex.WebNetwork.Utility.ToLocalTime(LocalSaveData.Instance.sdCharaSetDataUpdate);
            //1日間隔(デフォルトで8時)で次の更新時間を確認
            if ((nowTime - saveTime).TotalHours >= GetUpdateInterval())
            {
                // A gap of a full interval or more always triggers a refresh.
                return true;
            }

            int nowHour   = nowTime.Hour;
            int saveHour  = saveTime.Hour;

            //日付が変わっている場合、保存時間を前日扱いにする
            if (nowTime.Day != saveTime.Day)
            {
                // When the day differs, the saved hour is shifted back by 24, so that any boundary
                // hour up to now counts as crossed; for example, a save at 21 on the day before
                // becomes -3.
                saveHour -= 24;
            }

            //メインの基準をもとに更新時間のリフレッシュを行う
            for (int i = GetBaseTime(); i < 24; i += GetUpdateInterval())
            {
                // Boundaries run from the base hour in steps of the interval; for example, with
                // base 8 and interval 12 they are 8 and 20, so a save at 7 and a current hour of 9
                // cross 8 and trigger a refresh.
                if (saveHour < i && i <= nowHour)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        /// <summary>
        /// SDCharaSetDataListに、セットデータをセットして、LocalSaveDataに保存
        /// </summary>
        /// <param name="setData"></param>
        private static void SetSDCharaToSaveData(List<SDCharaSetData> setData, uint index)
        {
            // Empty rosters are skipped, and so is a missing save list.
            if (setData.IsNullOrEmpty() || LocalSaveData.Instance.sdCharaSetDataList == null)
            {
                return;
            }

            SDCharaSetDataList setSdCharaData = new SDCharaSetDataList();
            setSdCharaData.setIndex = index;
            setSdCharaData.charaList = setData;
            LocalSaveData.Instance.sdCharaSetDataList.Add(setSdCharaData);
        }

        #region 時間取得系
        /// <summary>
        /// Scans the pick-up table from its last row downward and returns the rate of the first row
        /// for this character that is active at nowTime, writing that row's index into out_tableId.
        /// When no row matches, it returns 1 and leaves out_tableId unchanged.
        /// </summary>
        private static float GetAppearCharaRate(uint charaId, DateTime nowTime, ref int out_tableId)
        {
            //テーブル確認
            for (int i = (int)DBaccessor.DB.Instance.SDCharacterPickUpInfo.GetSize()-1; i > 0; i--)
            {
                DBaccessor.SDCHARACTERPICKUPINFO tableData = DBaccessor.DB.Instance.SDCharacterPickUpInfo.GetData(i);
                if (tableData.character != charaId)
                {
                    continue;
                }

                if (IsPickUp(tableData, nowTime))
                {
                    out_tableId = i;
                    return DBaccessor.DB.Instance.SDCharacterPickUpInfo.get_rate(i);
                }
            }

            return 1f;
        }

        /// <summary>
        /// 与えられた時間がPickUpされている時間かを返す
        /// </summary>
        /// <param name="checkTime">時間</param>
        /// <returns>PickUpされている場合trueを返す</returns>
        //Debug用にpublic
        public static bool IsPickUp(int id, DateTime checkTime)
        {
            // An id at or past the end of the table counts as not picked up.
            if (id >= DBaccessor.DB.Instance.SDCharacterPickUpInfo.GetSize())
            {
                return false;
            }

            return IsPickUp(DBaccessor.DB.Instance.SDCharacterPickUpInfo.GetData(id), checkTime);
        }

        /// <summary>
        /// Builds a start and an end time from the row's two date entries and checks whether
        /// checkTime lies in between, both ends included.
        /// </summary>
        private static bool IsPickUp(DBaccessor.SDCHARACTERPICKUPINFO dataBuff, DateTime checkTime)
        {
            DateData adjustStartData = AdjustTableTimeData(dataBuff.TimeData[ 0 ]);
            DateData adjustEndData   = AdjustTableTimeData(dataBuff.TimeData[ 1 ]);

            // A part counts as unspecified only when it is negative in both the start and the end
            // entry; such a part is then taken from checkTime.
            bool notYear     = adjustStartData.year   < 0 && adjustEndData.year   < 0;
            bool notMonth    = adjustStartData.month  < 0 && adjustEndData.month  < 0;
            bool notDay      = adjustStartData.day    < 0 && adjustEndData.day    < 0;
            bool notHour     = adjustStartData.hour   < 0 && adjustEndData.hour   < 0;
            bool notMinutueh = adjustStartData.minute < 0 && adjustEndData.minute < 0;

            // A row with no part specified at all is always active.
            if (notYear && notMonth && notDay && notHour && notMinutueh)
            {
                return true;
            }

            // A part that is negative on one side only falls back to DateTime.MinValue's part for
            // the start and DateTime.MaxValue's part for the end.
            DateTime adjustStartTime = GetAdjustDateTime(adjustStartData, DateTime.MinValue,
                                                                          checkTime, notYear, notMonth, notDay, notHour, notMinutueh);

            DateTime adjustEndTime   = GetAdjustDateTime(adjustEndData, DateTime.MaxValue,
                                                                        checkTime, notYear, notMonth, notDay, notHour, notMinutueh);

            // For example, with only hours 10 and 12 and minutes 0 given, the window is 10:00:00
            // to 12:00:59 on the day of checkTime, because the seconds come from MinValue and
            // MaxValue.
            return adjustStartTime <= checkTime && checkTime <= adjustEndTime;
        }

        private static DateData AdjustTableTimeData(DBaccessor.SDCHARACTERPICKUPINFO_TIMEDATA data)
        {
            return new DateData(data.year, data.month, data.day, data.hour, data.minute);
        }

        /// <summary>
        /// Each part flag true takes that part from nowTime; otherwise the table value is used, and
        /// a negative table value is replaced by baseTime's part.
        /// </summary>
        private static DateTime GetAdjustDateTime(DateData timeData, DateTime baseTime, DateTime nowTime, bool nowYear, bool nowMonth, bool nowDay, bool nowHour, bool nowMinute)
        {
            int adjustYear  = nowYear   ? nowTime.Year   : timeData.year;
            int adjustMonth = nowMonth  ? nowTime.Month  : timeData.month;
            int adjustDay   = nowDay    ? nowTime.Day    : timeData.day;
            int adjurtHour  = nowHour   ? nowTime.Hour   : timeData.hour;
            int adjustMin   = nowMinute ? nowTime.Minute : timeData.minute;


            // Seconds always come from baseTime: 0 for MinValue and 59 for MaxValue.
            return new DateTime(adjustYear   < 0 ? baseTime.Year   : adjustYear,
                                adjustMonth  < 0 ? baseTime.Month  : adjustMonth,
                                adjustDay    < 0 ? baseTime.Day    : adjustDay,
                                adjurtHour   < 0 ? baseTime.Hour   : adjurtHour,
                                adjustMin    < 0 ? baseTime.Minute : adjustMin,
                                baseTime.Second);

        }

        /// <summary>
        /// 基準時間の取得
        /// </summary>
        private static int GetBaseTime()
        {
            // The hour of the first refresh boundary each day, used by CheckTime.
            return DBaccessor.DB.Instance.CommonKeyValue.get_value_int(19000u);
        }

        /// <summary>
        /// 更新間隔の取得
        /// </summary>
        private static int GetUpdateInterval()
        {
            // Hours between refresh boundaries; CheckTime also uses it as the full refresh gap.
            return DBaccessor.DB.Instance.CommonKeyValue.get_value_int(19001u);
        }

        /// <summary>
        /// タッチ回数上限の取得
        /// </summary>
        private static int GetTouchMax()
        {
            return DBaccessor.DB.Instance.CommonKeyValue.get_value_int(19002u);
        }

        /// <summary>
        /// タッチから再度セリフを喋れるまでの間隔の取得
        /// </summary>
        private static int GetTouchInterval()
        {
            // Minutes that must pass after a touch before Can3DTalk allows a 3D talk again.
            return DBaccessor.DB.Instance.CommonKeyValue.get_value_int(19003u);
        }
        #endregion

        #region SetDataからの取得系
        private SDCharaSetDataList GetSDCharaSetDataList()
        {
            if(!LoadSetData())
            {
                return null;
            }

            // The first roster stored for this place that has any characters, or null.
            return LocalSaveData.Instance.sdCharaSetDataList.Find(a => a.setIndex == (uint)setPlace && !a.charaList.IsNullOrEmpty());
        }

        /// <summary>
        /// A checkId of -1 searches every place; a checkId of 0 or more searches only the roster
        /// whose setIndex equals it.
        /// </summary>
        private static SDCharaSetData GetSDCharaSetData(uint charaId, int checkId = -1)
        {
            if(!LoadSetData())
            {
                return null;
            }

            for (int i = 0; i < LocalSaveData.Instance.sdCharaSetDataList.Count; i++)
            {
                if (checkId >= 0 && checkId != LocalSaveData.Instance.sdCharaSetDataList[i].setIndex)
                {
                    continue;
                }

                List<SDCharaSetData> charaListBuff = LocalSaveData.Instance.sdCharaSetDataList[i].charaList;
                SDCharaSetData foundCharaBuff = !charaListBuff.IsNullOrEmpty() ? charaListBuff.Find(a => a.charaId == charaId) : null;
                if (foundCharaBuff != null)
                {
                    return foundCharaBuff;
                }
            }

            return null;
        }
        #endregion

        #region キャラクター適応系
        /// <summary>
        /// SDCharacterPickUpInfoに行ったSD履歴の登録
        /// </summary>
        private bool LoadSDCharaSet()
        {
            //SDCharaSetDataListDataの中身に問題はないか調べる
            if(LocalSaveData.Instance.sdCharaSetDataList == null)
            {
                return false;
            }

            // The slots are indexed in GetHomeCharaList order, and that order is what the saved
            // index values refer to.
            SDCharaSetDataList setCharaListBuff = GetSDCharaSetDataList();
            List<SDCharaInfo> sdCharaListBuff   = GetHomeCharaList();

            if (setCharaListBuff == null || sdCharaListBuff.IsNullOrEmpty())
            {
                return false;
            }

            // A new list holding the same entry objects, so index values written during layout
            // change the saved rosters directly.
            List<SDCharaSetData> charaListBuff  = new List<SDCharaSetData>(setCharaListBuff.charaList);

            // Must run before the layout, so that character id 1 is taken out of the list and is
            // not also placed in an ordinary slot.
            SetMiho(charaListBuff);

            //リセット判定
            bool isRest = charaListBuff.Exists(a => a.index < 0);

            //決められた位置を変更するか否か
            if (isRest)
            {
                // Any entry still at -1 means the roster was just redrawn, so every remaining
                // entry gets a random slot.
                ResetCharaListPos(charaListBuff, sdCharaListBuff);
            }
            else
            {
                // Otherwise each entry goes back to the slot it was saved with.
                SetupCharaListPos(charaListBuff, sdCharaListBuff);
            }

            // Runs after the layout: slots left without a character are destroyed.
            DeleteSDChara();

            // True tells SetSDChara that slot indexes changed and the save must be written.
            return isRest;
        }

        /// <summary>
        /// Whenever mihoSDChara is assigned and the roster has entries, character id 1 is shown in
        /// that dedicated slot with its current pick-up row, even if id 1 is not in this place's
        /// roster.
        /// </summary>
        private void SetMiho(List<SDCharaSetData> charaListBuff)
        {
            if (mihoSDChara == null || charaListBuff.IsNullOrEmpty())
            {
                return;
            }

            int charaPickUpId = 0;
            GetAppearCharaRate(1, Utility.NowServerDateTime(), ref charaPickUpId);
            SetHomeSDChara(mihoSDChara, 1, charaPickUpId);
            SDCharaSetData foundCharaBuff = charaListBuff.Find(chara => chara.charaId == 1);
            if (foundCharaBuff != null)
            {
                charaListBuff.Remove(foundCharaBuff);
            }
        }

        /// <summary>
        /// 位置情報がデフォルトの場合、ランダムでセットするように更新する。
        /// </summary>
        private void ResetCharaListPos(List<SDCharaSetData> setDataList, List<SDCharaInfo> sdCharaListBuff)
        {
            // Uses the grouped fill when groups are configured, and otherwise scatters the entries
            // over all child slots.
            if(setDataList.IsNullOrEmpty() || sdCharaListBuff.IsNullOrEmpty())
            {
                return;
            }

            if(setGroup.IsNullOrEmpty())
            {
                RandomSetupCharaListPos(setDataList, sdCharaListBuff);
            }
            else
            {
                RandomGroupSetupCharaListPos(setDataList, sdCharaListBuff);
            }
        }

        /// <summary>
        /// Two passes. The first pass goes through every group but leaves each group's last slot
        /// free while characters remain. The second pass fills the leftovers into the groups
        /// flagged setChara, last slots included.
        /// </summary>
        private void RandomGroupSetupCharaListPos(List<SDCharaSetData> setDataList, List<SDCharaInfo> sdCharaListBuff)
        {
            List<SDCharaGroup> setGroupListBuff = new List<SDCharaGroup>(setGroup);
            // The copied priority list is shared by both passes, so entries consumed in the first
            // pass are not tried again.
            List<int> setGroupPriorityIdList = setGroupPriorityId != null ? new List<int>(setGroupPriorityId) : null;

            SetupGroup(setDataList, sdCharaListBuff, setGroupListBuff, setGroupPriorityIdList, true);

            //全キャラの設定完了
            if (setDataList.IsNullOrEmpty())
            {
                return;
            }

            //setBool設定グループらに他を格納できるようにする
            setGroupListBuff = new List<SDCharaGroup>(setGroup.FindAll(group => group.setChara));

            SetupGroup(setDataList, sdCharaListBuff, setGroupListBuff, setGroupPriorityIdList);
        }

        /// <summary>
        /// Repeatedly draws a random character and the current group, and puts the character into
        /// the group's first free slot; when the group has none, it moves on to the next group. A
        /// character drawn but never placed is put back into setDataList at the end.
        /// </summary>
        private void SetupGroup(List<SDCharaSetData> setDataList, List<SDCharaInfo> sdCharaListBuff, List<SDCharaGroup> setGroupListBuff, List<int> setGroupPriorityIdList, bool leaveOne = false)
        {
            SDCharaSetData charaSetData = null;
            SDCharaGroup nowSetGroup = null;
            // Stops when no character is pending or left, or when no unused group remains.
            while ((setDataList.Count > 0 || charaSetData != null) && !setGroupListBuff.IsNullOrEmpty())
            {
                if (charaSetData == null)
                {
                    // The drawn character is removed from setDataList at once, which is why it is
                    // tracked in charaSetData until it is placed.
                    charaSetData = GetSDCharaSetData(setDataList);
                }

                if (nowSetGroup == null)
                {
                    nowSetGroup = GetSDCharaGroup(setGroupListBuff, setGroupPriorityIdList);
                }

                // For example, in a group of 4 slots with leaveOne set and characters still
                // waiting, only slots 0 to 2 are offered.
                int leaveCount = (leaveOne && setDataList.Count > 0) ? 1 : 0;

                HomeSDChara setTarget = GetSetHomeSDChara(nowSetGroup, leaveCount);
                if (setTarget != null)
                {
                    SetHomeSDChara(setTarget, charaSetData, setDataList, sdCharaListBuff);
                    charaSetData = null;
                }
                //無くなった際はグループ変更
                else
                {
                    // The group is already out of setGroupListBuff, so the next iteration picks a
                    // fresh one.
                    nowSetGroup = null;
                }
            }

            // Returns an unplaced character to the list, so that the caller's second pass can
            // still place it.
            if (charaSetData != null)
            {
                setDataList.Add(charaSetData);
            }
        }

        private SDCharaSetData GetSDCharaSetData(List<SDCharaSetData> setDataList)
        {
            if (setDataList.IsNullOrEmpty())
            {
                return null;
            }

            // Takes a uniformly random entry and removes it from the list.
            SDCharaSetData setDataBuff = setDataList[UnityEngine.Random.Range(0, setDataList.Count)];
            setDataList.Remove(setDataBuff);

            return setDataBuff;
        }

        private SDCharaGroup GetSDCharaGroup(List<SDCharaGroup> setGroupListBuff, List<int> setGroupPriorityIdList)
        {
            SDCharaGroup nowSetGroup = null;
            if (!setGroupListBuff.IsNullOrEmpty())
            {
                //優先ID指定クラスから抜く
                if (!setGroupPriorityIdList.IsNullOrEmpty())
                {
                    // The front priority entry is used up whether or not its group is still
                    // available.
                    int setGroupPriorityIdBuff = setGroupPriorityIdList[0];

                    // An index past the end of setGroup is ignored.
                    if (setGroupPriorityIdBuff < setGroup.Length)
                    {
                        // Matches only if that group is still in the list of unused groups for
                        // this pass.
                        nowSetGroup = setGroupListBuff.Find(group => group == setGroup[setGroupPriorityIdBuff]);
                    }

                    setGroupPriorityIdList.Remove(setGroupPriorityIdBuff);
                }

                if (nowSetGroup == null)
                {
                    // Without a priority match, a random unused group is chosen.
                    nowSetGroup = setGroupListBuff[UnityEngine.Random.Range(0, setGroupListBuff.Count)];
                }

                setGroupListBuff.Remove(nowSetGroup);
            }

            return nowSetGroup;
        }

        private HomeSDChara GetSetHomeSDChara(SDCharaGroup groupData, int lastOffset = 0)
        {
            if (groupData == null || groupData.chara.IsNullOrEmpty())
            {
                return null;
            }

            // A slot counts as free when its charaId is 0; lastOffset trailing slots are not
            // searched.
            int maxIndex = groupData.chara.Length - lastOffset;
            for (int i = 0; i < maxIndex; i++)
            {
                if (groupData.chara[i] == null || groupData.chara[i].charaId != 0)
                {
                    continue;
                }
                return groupData.chara[i];
            }
            return null;
        }

        /// <summary>
        /// Shows the character in the slot, removes its entry and the slot from the working lists,
        /// and saves the slot's position into the entry.
        /// </summary>
        private void SetHomeSDChara(HomeSDChara target, SDCharaSetData targetSetData, List<SDCharaSetData> setDataList, List<SDCharaInfo> sdCharaListBuff)
        {
            if (sdCharaList == null || target == null || targetSetData == null)
            {
                return;
            }

            SetHomeSDChara(target, targetSetData.charaId, targetSetData.pickUpId);

            if (!setDataList.IsNullOrEmpty())
            {
                setDataList.Remove(targetSetData);
            }

            if (!sdCharaListBuff.IsNullOrEmpty())
            {
                // Removing the slot here keeps it from being handed out again in this layout.
                SDCharaInfo sDCharaInfoBuff = sdCharaListBuff.Find(a => a.chara == target);
                if (sDCharaInfoBuff != null)
                {
                    //場所のIDと変更データのIDを統合 ここはセーブデータに入るのでここに置く
                    targetSetData.index = sDCharaInfoBuff.index;
                    sdCharaListBuff.Remove(sDCharaInfoBuff);
                }
            }
        }

        private void SetHomeSDChara(HomeSDChara target, uint charaId, int pickUpId)
        {
            if(sdCharaList == null || target == null)
            {
                return;
            }

            // The slot is activated before the character data is applied.
            target.gameObject.SetActive(true);

            // Gives the character a link back to this controller.
            target.sdCharaControl = this;
            //pickUpId優先
            if (pickUpId != 0)
            {
                // A non-zero pick-up row takes precedence over a plain character id.
                target.SetPickUp(pickUpId);
            }
            else
            {
                target.SetCharaId(charaId);
            }

            // Each placed slot is recorded for touch checks, setup waiting and 3D talk candidate
            // selection.
            sdCharaList.Add(target);
        }

        /// <summary>
        /// 位置情報がデフォルトの場合、ランダムでセットするように更新する。
        /// </summary>
        private void RandomSetupCharaListPos(List<SDCharaSetData> setDataList, List<SDCharaInfo> sdCharaListBuff)
        {
            // Without groups, each entry takes a random remaining slot.
            if (setDataList.IsNullOrEmpty() || sdCharaListBuff.IsNullOrEmpty())
            {
                return;
            }

            // When the entries outnumber the slots, the extra entries keep index -1.
            for (int i = 0; i < setDataList.Count; i++)
            {
                if (sdCharaListBuff.Count == 0)
                {
                    break;
                }

                SDCharaInfo spotInfo        = sdCharaListBuff[UnityEngine.Random.Range(0, sdCharaListBuff.Count)];

                //場所のIDと変更データのIDを統合 ここはセーブデータに入るのでここに置く
                setDataList[i].index        = spotInfo.index;
                SetHomeSDChara(spotInfo.chara, setDataList[i].charaId, setDataList[i].pickUpId);
                // Each slot is removed after use, so no two entries share a slot.
                sdCharaListBuff.Remove(spotInfo);
            }
        }

        /// <summary>
        /// LocalSaveDataで変更されている場所に配置する。
        /// </summary>
        private void SetupCharaListPos(List<SDCharaSetData> setDataList, List<SDCharaInfo> sdCharaListBuff)
        {
            // Puts each saved entry back into the slot with the same index; entries whose index
            // matches no slot are skipped.
            if (setDataList.IsNullOrEmpty() || sdCharaListBuff.IsNullOrEmpty())
            {
                return;
            }

            for (int i = 0; i < setDataList.Count; i++)
            {
                if (sdCharaListBuff.Count == 0)
                {
                    break;
                }

                SDCharaInfo targetSpotInfo = sdCharaListBuff.Find(a => a.index == setDataList[i].index);

                if (targetSpotInfo == null)
                {
                    continue;
                }

                SetHomeSDChara(targetSpotInfo.chara, setDataList[i].charaId, setDataList[i].pickUpId);
            }
        }

        private void DeleteSDChara()
        {
            // Builds the slot list again because the working copy used during layout had its used
            // slots removed.
            List<SDCharaInfo> homeCharaList = GetHomeCharaList();
            if (homeCharaList.IsNullOrEmpty())
            {
                return;
            }

            for (int i = 0; i < homeCharaList.Count; i++)
            {
                if (homeCharaList[i] != null && homeCharaList[i].chara != null && homeCharaList[i].chara.charaId == 0)
                {
                    // A slot still showing charaId 0 received no character, so its object is
                    // destroyed.
                    UnityEngine.Object.Destroy(homeCharaList[i].chara.gameObject);
                }
            }
        }

        /// <summary>
        /// Returns null when there are no slots at all; callers check for this with IsNullOrEmpty.
        /// </summary>
        private List<SDCharaInfo> GetHomeCharaList()
        {
            HomeSDChara[] homeCharaList = null;

            // シーン内のホームにいるキャラクター全員
            if (setGroup.IsNullOrEmpty())
            {
                // GetComponentsInChildren without includeInactive returns only active objects, so
                // slots that start inactive are not found here.
                homeCharaList = gameObject.GetComponentsInChildren<HomeSDChara>();
            }
            //グループ制の場合取得が別
            else
            {
                // With groups, slots are listed group by group in array order, skipping null
                // groups and null slots.
                List<HomeSDChara> totalList = new List<HomeSDChara>();
                for (int i = 0; i < setGroup.Length; i++)
                {
                    if (setGroup[i] == null || setGroup[i].chara.IsNullOrEmpty())
                    {
                        continue;
                    }

                    for (int j = 0; j < setGroup[i].chara.Length; j++)
                    {
                        if (setGroup[i].chara[j] == null)
                        {
                            continue;
                        }

                        totalList.Add(setGroup[i].chara[j]);
                    }
                }

                homeCharaList = totalList.ToArray();
            }

            // キャラクターがいない
            if (homeCharaList == null || homeCharaList.Length == 0)
            {
                return null;
            }

            List<SDCharaInfo> setList = new List<SDCharaInfo>();
            for (int i = 0; i < homeCharaList.Length; i++)
            {
                SDCharaInfo addInfo = new SDCharaInfo();
                // The position in this list is the slot id stored in save data, so changing the
                // slot order changes where saved characters appear.
                addInfo.index = i;
                addInfo.chara = homeCharaList[i];
                setList.Add(addInfo);
            }

            return setList;
        }
        #endregion

        /// <summary>
        /// With nothing placed there is nothing to wait for; null entries are ignored.
        /// </summary>
        private bool IsSetEndSDChara()
        {
            // 生成なし
            if (sdCharaList.IsNullOrEmpty())
            {
                return true;
            }

            // 一人でも生成終わっていない場合false
            for (int i = 0; i < sdCharaList.Count; i++)
            {
                if (sdCharaList[i] != null && !sdCharaList[i].IsSetupEnd())
                {
                    return false;
                }
            }

            return true;
        }

        private string GetTalkText(uint talkId)
        {
            // Maps the talk id to a message id through TalkHomeInfo, and returns null text when
            // either id is 0.
            uint messageId = 0 != talkId ? DBaccessor.DB.Instance.TalkHomeInfo.get_text(talkId) : 0;

            return 0 != messageId ? MessageManager.Instance.GetMessage(messageId) : null;
        }

        /// <summary>
        /// Returns a fixed id for each place; School and any other value get the last one.
        /// </summary>
        public uint GetPlaceId()
        {
            if (setPlace == Place.ShoppingMall)
            {
                return 20001u;
            }

            if (setPlace == Place.TouristOffice)
            {
                return 30001u;
            }

            return 10001u;
        }

        /// <summary>
        /// A dedicated slot that SetMiho fills with character id 1, apart from the regular slots.
        /// </summary>
        [SerializeField] private HomeSDChara mihoSDChara;
    }
}
