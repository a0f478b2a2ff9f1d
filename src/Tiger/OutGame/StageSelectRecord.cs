/*
 * Holds the stage-select state shared across screens, reached through the static current property.
 * Story chapters are built from the database table in Initialize and get server state through
 * SetChapter and SetTutorial. Event chapters are created or updated from server data in
 * SetEventChapter, which also stores that event's current and cumulative point values. GetStage
 * and HasNew search story chapters at difficulties 0 and 1, then the event chapters that are not
 * locked. Point values live in reactive properties keyed by item id, so a later server update
 * changes the same property object that screens may already observe.
 */
using DBaccessor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Caltenex.WebNetwork;
using Tiger.Common;
using UniRx;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Tiger.OutGame
{
    using StageSelect;

    [Serializable]
    public class StageSelectRecord
    {
        [SerializeField]
        List<Chapter> _chapterList = new List<Chapter>();

        [SerializeField]
        List<EventChapter> _eventChapterList = new List<EventChapter>();

        [SerializeField]
        Stage _playing = null;

        [SerializeField]
        Chapter _chapter = null;

        [SerializeField]
        Dictionary<uint, IntReactiveProperty> _currentEventPointList = new Dictionary<uint, IntReactiveProperty>();

        [SerializeField]
        Dictionary<uint, IntReactiveProperty> _cumulativeEventPointList = new Dictionary<uint, IntReactiveProperty>();

        #region Properties

        /// <summary>
        /// Stored on the Data singleton, so every caller shares one record.
        /// </summary>
        public static StageSelectRecord current { get { return Tiger.Common.Data.Instance.StageSelect; } }

        public Chapter chapter
        {
            get;
            set;
        }

        public void Initialize()
        {
            // Replaces the list, so server state applied earlier is dropped. It creates one
            // Chapter per ChapterInfo row, in table order.
            _chapterList = new List<Chapter>();

            for (int i = 0; i < DB.Instance.ChapterInfo.GetSize(); i++)
            {
                var info = DB.Instance.ChapterInfo.GetData(i);
                _chapterList.Add(new Chapter(info.uid));
            }
        }

        public bool HasNew
        {
            get
            {
                foreach (var chapter in _chapterList)
                {
                    // Only difficulties 0 and 1 are checked, the same range GetStage searches.
                    for (int j = 0; j < 2; j++)
                    {
                        var stageList = chapter.GetStageList(j);
                        if (stageList.Any(stage => stage.IsNew)) { return true; }
                    }
                }

                foreach (var ec in _eventChapterList)
                {
                    // Locked event chapters never count as new.
                    if (ec.IsLock) { continue; }

                    if (ec.StageList.Any(stage => stage.IsNew)) { return true; }
                }

                return false;
            }
        }

        public Stage Stage
        {
            get { return _playing; }
            set { _playing = value; }
        }
        #endregion

        #region ChapterLogics

        public List<Chapter> ChapterList { get { return _chapterList; } }

        public Chapter GetChapter(uint uid)
        {
            // Returns the first chapter with that id, or null.
            return _chapterList.Find(a => a.ChapterId == uid);
        }

        public void SetChapter(NwoChapter nwo)
        {
            // Only chapters already in the list are updated; an id not in the list is ignored.
            var chapter = _chapterList.Find(a => a.ChapterId == nwo.uid);
            if (null != chapter)
            {
                chapter.SetNwo(nwo);
            }
        }

        public void SetTutorial(NwoStage nwo)
        {
            // Tutorial state goes to chapter 100, the same chapter StageSelectControl falls back
            // to; nothing happens if that chapter is not in the list.
            var t = _chapterList.Find(a => a.ChapterId == 100u);
            if (null != t)
            { t.SetTutorial(nwo); }
        }

        /// <summary>
        /// Returns the first stage with that id, searching each story chapter at difficulty 0 and
        /// then 1, then the unlocked event chapters; it returns null if none match. With set_mode
        /// it also records where the stage was found. That is mode 0 with the chapter id and
        /// difficulty, or mode 1 with the event id and -1 as difficulty.
        /// </summary>
        public Stage GetStage(uint stage_id, bool set_mode)
        {
            foreach (var chapter in _chapterList)
            {
                for (int j = 0; j < 2; j++)
                {
                    var stage = chapter.GetStageList(j).Find(s => s.StageId == stage_id);
                    if (null != stage)
                    {
                        if(set_mode)
                        {
                            BattleMode.Instance.SetModeInfo(0u, chapter.ChapterId, j);
                        }
                        
                        return stage;
                    }
                }
            }

            foreach (var ec in _eventChapterList)
            {
                if(ec.IsLock) { continue; }

                var stage = ec.StageList.Find(s => s.StageId == stage_id);
                if (null != stage)
                {
                    if(set_mode)
                    {
                        BattleMode.Instance.SetModeInfo(1u, ec.EventId, -1);
                    }
                    
                    return stage;
                }
            }

            return null;
        }
        #endregion

        #region EventChapterLogics

        public List<EventChapter> EventChapterList { get { return _eventChapterList; } }

        public EventChapter GetEventChapter(uint uid)
        {
            return _eventChapterList.Find(a => a.EventId == uid);
        }

        public void SetEventChapter(NwoEventchapter nwo)
        {
            if (null == nwo) { return; }

            // A known event id has its data refreshed in place; an unknown one is appended as a
            // new EventChapter.
            var chapter = _eventChapterList.Find(a => a.EventId == nwo.uid);
            if (null != chapter)
            {
                chapter.SetNwo(nwo);
            }
            else
            {
                _eventChapterList.Add(new EventChapter(nwo));
            }

            // Point values are stored whether or not the chapter already existed, keyed by their
            // own item ids.
            SetCurrentEventPoint(nwo.event_current_item);
            SetCumulativeEventPoint(nwo.event_item);
        }

        #endregion


        /// <summary>
        /// Both ticket counts read PlayerStatus items and fall back to 0 when the player holds
        /// none.
        /// </summary>
        public static int SpeedTicketCount
        {
            get 
            {
                var item = PlayerStatus.current.FindItem(31000u);
                return null != item ? item.count : 0;
            }
        }

        public static int UnlockTicketCount
        {
            get
            {
                var item = PlayerStatus.current.FindItem(151000u);
                return null != item ? item.count : 0;
            }
        }
        #region Point Logics

        /// <summary>
        /// An existing entry has its Value overwritten, so subscribers to that property see the
        /// change; a new item id gets a fresh property. Null input is ignored.
        /// </summary>
        public void SetCurrentEventPoint(NwoItem nwo)
        {
            if (null == nwo) { return; }

            IntReactiveProperty p;
            if (_currentEventPointList.TryGetValue(nwo.item_id, out p))
            {
                p.Value = nwo.value;
            }
            else
            {
                _currentEventPointList.Add(nwo.item_id, new IntReactiveProperty(nwo.value));
            }
        }

        /// <summary>
        /// -1 means the item id has never been set, which keeps it apart from a real 0.
        /// </summary>
        public int GetCurrentEventPoint(uint pointUid)
        {
            IntReactiveProperty p;
            if (!_currentEventPointList.TryGetValue(pointUid, out p))
            {
                return -1;
            }

            return p.Value;
        }

        /// <summary>
        /// Returns the live property, or null for an unknown id, so callers must check before
        /// subscribing.
        /// </summary>
        public IntReactiveProperty GetCurrentEventPointReactiveProperty(uint point_id)
        {
            IntReactiveProperty p;
            if (!_currentEventPointList.TryGetValue(point_id, out p))
            {
                return null;
            }

            return p;
        }

        /// <summary>
        /// Same update-or-add rule as SetCurrentEventPoint, applied to the cumulative table.
        /// </summary>
        public void SetCumulativeEventPoint(NwoItem nwo)
        {
            if (null == nwo) { return; }

            IntReactiveProperty p;
            if (_cumulativeEventPointList.TryGetValue(nwo.item_id, out p))
            {
                p.Value = nwo.value;
            }
            else
            {
                _cumulativeEventPointList.Add(nwo.item_id, new IntReactiveProperty(nwo.value));
            }
        }

        /// <summary>
        /// Returns -1 for an unknown id, as GetCurrentEventPoint does.
        /// </summary>
        public int GetCumulativeEventPoint(uint pointUid)
        {
            IntReactiveProperty p;
            if (!_cumulativeEventPointList.TryGetValue(pointUid, out p))
            {
                return -1;
            }

            return p.Value;
        }

        public IntReactiveProperty GetCumulativeEventPointReactiveProperty(uint point_id)
        {
            IntReactiveProperty p;
            if (!_cumulativeEventPointList.TryGetValue(point_id, out p))
            {
                return null;
            }

            return p;
        }
        #endregion

        /// <summary>
        /// Calls to this method are left out of builds where UNITY_EDITOR is not defined.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public void CreateDummyData()
        {
            for (int i = 0; i < DB.Instance.ChapterInfo.GetSize(); i++)
            {
                var c = DB.Instance.ChapterInfo.GetData(i);

                // Reuses a chapter already in the list and creates missing ones, so it works with
                // or without Initialize.
                var chapter = GetChapter(c.uid);
                if (null == chapter)
                {
                    chapter = new Chapter(c.uid);
                    _chapterList.Add(chapter);
                }

                var nwo_chapter = new NwoChapter();
                nwo_chapter.uid = c.uid;

                // Each nonzero stage id becomes an uncleared, not-new stage with remain_times -1.
                nwo_chapter.normal_stage_list = new List<NwoStage>();
                c.stage_normal.ForEach(stage_id =>
                {
                    if (0 != stage_id)
                    {
                        var nwoStage = new NwoStage();
                        nwoStage.stage_id = stage_id;
                        nwoStage.is_cleared = false;
                        nwoStage.is_new = false;
                        nwoStage.remain_times = -1;
                        nwo_chapter.normal_stage_list.Add(nwoStage);
                    }
                });

                nwo_chapter.hard_stage_list = new List<NwoStage>();
                // Hard stages are filled only for the first two table rows; later chapters get an
                // empty hard list.
                if (2 > i)
                {
                    c.stage_hard.ForEach(stage_id =>
                    {
                        if (0 != stage_id)
                        {
                            var nwoStage = new NwoStage();
                            nwoStage.stage_id = stage_id;
                            nwoStage.is_cleared = false;
                            nwoStage.is_new = false;
                            nwoStage.remain_times = -1;
                            nwo_chapter.hard_stage_list.Add(nwoStage);
                        }
                    });
                }
                
                chapter.SetNwo(nwo_chapter);
            }

            // Events
            uint[] events = { 20000, 30000, 40000, 50000, 60000 };
            // Event chapters are always appended, so a second call adds another copy of each, and
            // GetEventChapter then returns the first.
            events.ForEach(event_id => 
            {
                var eInfo        = DB.Instance.EventChapterInfo[event_id];
                var nwoEventInfo = new NwoEventchapter();
                nwoEventInfo.uid        = eInfo.uid;
                // Priority is the event uid itself.
                nwoEventInfo.priority   = (int)eInfo.uid;
                // Random.Range with int arguments excludes the upper bound, so the state is 0 or
                // 1.
                nwoEventInfo.chapter_state = (uint)UnityEngine.Random.Range(0, 2);
                nwoEventInfo.stage_list = new List<NwoStage>();
                eInfo.stage_list.ForEach(stage_id =>
                {
                    if (0 != stage_id)
                    {
                        var nwoStage = new NwoStage();
                        nwoStage.stage_id = stage_id;
                        nwoStage.is_cleared = false;
                        nwoStage.is_new = false;
                        nwoStage.remain_times = -1;
                        nwoEventInfo.stage_list.Add(nwoStage);
                    }
                });
                _eventChapterList.Add(new EventChapter(nwoEventInfo));
            });
        }


    }

}
