/*
 * Drives one event banner in the dropdown list. SetData binds an EventChapter and sets the banner
 * image, lock overlay, button states and new badge; GetChildren hands the chapter's stages to the
 * dropdown for its child icons. A one-second timer refreshes the remaining-time label for as long
 * as the component lives. The unlock button forwards to the owning EventStageIconTable, which
 * handles the cost check and the server call.
 */
using DBaccessor;
using System;
using System.Collections.Generic;
using Caltenex.WebNetwork;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame.StageSelect
{
    public class EventIconControl : MonoBehaviour, IDataHandler<EventChapter>, IDataDropdown<Stage>
    {
        [Header("Icon")]
        [SerializeField] private RectTransform _rect = null;
        [SerializeField] private ButtonAdapter _bannerButton = null;
        [SerializeField] private Image _banner = default;
        [SerializeField] private Text _remain = default;
        [SerializeField] private GameObject _lock = default;
        [SerializeField] private ButtonAdapter _unlockButton = null;
        [SerializeField] private GameObject _isNew = default;
        [SerializeField] private EventStageIconTable _table = default;

        private LinkedListNode<RectTransform> _node;
        private List<LinkedListNode<RectTransform>> _childrenIcon = new List<LinkedListNode<RectTransform>>();

        private EventChapter _data = null;

        private void Awake()
        {
            if (_unlockButton != null)
            {
                _unlockButton.onClick.AddListener(OnUnlock);
            }

            // AddTo(this) ties the timer to this component so it is disposed when the GameObject
            // is destroyed; ticks before SetData are ignored by UpdateRemain's null check.
            Observable.Interval(TimeSpan.FromSeconds(1))
                .Subscribe(_ => UpdateRemain())
                .AddTo(this);
        }

        public void SetData(EventChapter data)
        {
            if (data == null)
            {
                return;
            }

            _data = data;

            if (_banner != null)
            {
                ImageCache.SubscribeToImage(_banner, _data.info.banner);
            }

            // Lock visuals update only when all three references are set. A locked chapter shows
            // the overlay, enables the unlock button and disables the banner button; an unlocked
            // chapter does the reverse.
            if (_lock != null && _unlockButton != null && _bannerButton != null)
            {
                bool value = _data.IsLock;
                _lock.SetActive(value);
                _unlockButton.interactable = value;
                _bannerButton.interactable = !value;
            }

            if (_isNew != null)
            {
                _isNew.SetActive(_data.IsNew);
            }

            UpdateRemain();
        }

        public RectTransform Rect
        {
            get
            {
                return _rect;
            }
        }

        /// <summary>
        /// Layout node set by the dropdown when this icon is added; child stage icons are added
        /// relative to it.
        /// </summary>
        public LinkedListNode<RectTransform> Node
        {
            set
            {
                _node = value;
            }
            get
            {
                return _node;
            }
        }

        public List<LinkedListNode<RectTransform>> ChildrenIcon
        {
            get
            {
                return _childrenIcon;
            }
        }

        public List<Stage> GetChildren()
        {
            return _data.StageList;
        }

        public EventChapter Data
        {
            get
            {
                return _data;
            }
        }

        private void OnUnlock()
        {
            // Ignores taps once the chapter is already unlocked.
            if (_data.IsLock == false)
            {
                return;
            }
            _table.OnUnlock(this);
        }

        private void UpdateRemain()
        {
            if (_remain == null || _data == null)
            {
                return;
            }
            DateTime now = Utility.NowServerDateTime();
            // The label shows only while the end time has not passed and the chapter is unlocked;
            // a chapter ending in 90 minutes passes that 90-minute span to the message builder.
            bool value = _data.EndDate >= now && _data.IsLock == false;
            _remain.gameObject.SetActive(value);
            if (value)
            {
                _remain.text = MessageBuilder.GetTimeSpanMessage(10380, _data.EndDate - now);
            }
        }
    }

}
