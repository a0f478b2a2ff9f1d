/*
 * Wraps one event chapter: a master-table row looked up by uid plus, when built from a server
 * NwoEventchapter, that record's stage list, end time, priority, state and point items. SetNwo is
 * the main entry point; it reloads the table row and rebuilds the stage list. While no server
 * record is set, every getter that reads it falls back to 0, false or an empty string. Sort and
 * Fillter are static so list code can filter and order chapters with them.
 */
using DBaccessor;
using System;
using System.Collections.Generic;
using Caltenex.WebNetwork;
using UnityEngine;

namespace Tiger.OutGame
{
    [Serializable]
    public class EventChapter : SortHandler<EventChapter>
    {
        [SerializeField] private NwoEventchapter _data = null;
        [SerializeField] private EVENTCHAPTERINFO _info;
        [SerializeField] private List<Stage> _stageList = new List<Stage>();
        [SerializeField] private DateTime _endDate = default;

        /// <summary>
        /// Builds a chapter from the table row alone; with no server record the server-backed
        /// getters return their defaults and the stage list is empty.
        /// </summary>
        public EventChapter(uint uid)
        {
            SetTable(uid);
        }

        public EventChapter(NwoEventchapter nwo)
        {
            SetNwo(nwo);
        }

        /// <summary>
        /// Replaces the stage list with a new empty one, so calling SetNwo again rebuilds the
        /// stages instead of appending to the earlier ones.
        /// </summary>
        private void SetTable(uint uid)
        {
            _info = DB.Instance.EventChapterInfo[uid];
            _stageList = new List<Stage>();
        }

        public void SetNwo(NwoEventchapter nwo)
        {
            _data = nwo;
            // After a null record, _data is null so the server getters give their defaults, but
            // _info, _stageList and _endDate keep their previous values.
            if (_data == null)
            {
                return;
            }
            SetTable(_data.uid);

            if (_data.stage_list != null)
            {
                _data.stage_list.ForEach((NwoStage nwo_stage) =>
                {
                    _stageList.Add(new Stage(nwo_stage, 1));
                });
            }
            _endDate = Utility.FromUnixTime(_data.end_date);
        }

        public EVENTCHAPTERINFO info
        {
            get
            {
                return _info;
            }
        }
        public uint EventId
        {
            get
            {
                return _info.uid;
            }
        }
        public List<Stage> StageList
        {
            get
            {
                return _stageList;
            }
        }

        public bool HasCurrentPoint
        {
            get
            {
                if (_data == null || _data.event_current_item == null)
                {
                    return false;
                }
                return _data.event_current_item.item_id != 0;
            }
        }
        public uint CurrentPointUID
        {
            get
            {
                if (_data == null || _data.event_current_item == null)
                {
                    return 0;
                }
                return _data.event_current_item.item_id;
            }
        }

        public bool HasTotalPoint
        {
            get
            {
                if (_data == null || _data.event_item == null)
                {
                    return false;
                }
                return _data.event_item.item_id != 0;
            }
        }
        public uint TotalPointUID
        {
            get
            {
                if (_data == null || _data.event_item == null)
                {
                    return 0;
                }
                return _data.event_item.item_id;
            }
        }

        public DateTime EndDate
        {
            get
            {
                return _endDate;
            }
        }
        public int Priority
        {
            get
            {
                return _data == null ? 0 : _data.priority;
            }
        }
        public string RuleURL
        {
            get
            {
                return _data == null ? string.Empty : _data.rule_url;
            }
        }
        public int State
        {
            get
            {
                return _data == null ? 0 : (int)_data.chapter_state;
            }
        }

        public bool IsNew
        {
            get
            {
                // Find returns null when no stage has IsNew false, so this is true only if every
                // stage is new; an empty stage list also gives true.
                return _stageList.Find((Stage stage) => { return stage.IsNew == false; }) == null;
            }
        }
        public bool IsLock
        {
            get
            {
                // True whenever State differs from the integer read from CommonKeyValue, including
                // when State is the fallback 0 because no server record is set.
                return State != DB.Instance.CommonKeyValue.value_int(12003);
            }
        }

        public DateTime LimitDate
        {
            get
            {
                return _endDate;
            }
        }

        /// <summary>
        /// Orders by State ascending, then by Priority descending: states 1 and 2 put the state-1
        /// chapter first; equal states with priorities 5 and 9 put the priority-9 chapter first.
        /// </summary>
        public static int Sort(EventChapter a, EventChapter b)
        {
            if (a.State != b.State)
            {
                return a.State - b.State;
            }
            return b.Priority - a.Priority;
        }

        /// <summary>
        /// Keeps chapters that have at least one stage, and also keeps locked chapters that have
        /// none.
        /// </summary>
        public static bool Fillter(EventChapter a)
        {
            return a._stageList.Count > 0 || a.IsLock;
        }
    }
}
