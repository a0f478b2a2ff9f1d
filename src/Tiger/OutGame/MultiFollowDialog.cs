/*
 * Shows a selectable icon for each previous opponent who is not yet followed, then splits those
 * opponents by the state of their toggle. SetInfo runs Init first, which creates the toggle list
 * and the toggle-to-friend map and starts a per-frame check that enables the confirm button only
 * while a toggle is on. MakeFriendIcons reuses the icons already under the content and clones the
 * template only to make up any shortfall; surplus icons are hidden. GetRequestFollowerList then
 * reads the map that SetInfo filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace Tiger.OutGame
{
    public class MultiFollowDialog : ResultDialogBase
    {
        [SerializeField]
        private RectTransform _iconContent;

        [SerializeField]
        private FriendIconControl _iconTemp;

        /// <summary>
        /// Maps each shown icon's toggle to the friend it stands for. It is filled only in SetInfo
        /// and read by GetRequestFollowerList.
        /// </summary>
        private Dictionary<Toggle, Friend> _preFollowerList;

        private List<Toggle> _toggles;

        /// <summary>
        /// フォローしなかった人達
        /// </summary>
        public Dictionary<Toggle, Friend> PreFollowerList { get { return _preFollowerList; } }

        private void Init()
        {
            _toggles = new List<Toggle>();
            _preFollowerList = new Dictionary<Toggle, Friend>();

            // Polls every frame; DistinctUntilChanged touches the button only when the
            // any-toggle-on result flips, and AddTo ends the subscription with this component.
            this.UpdateAsObservable()
                .Select(_ => _toggles.Exists(t => t.isOn))
                .DistinctUntilChanged()
                .Subscribe((isActive) =>
                {
                    _dialog.confirmButton.interactable = isActive;
                })
                .AddTo(this);
        }

        /// <summary>
        /// 現在フォローしている人には表示しない。　
        /// </summary>
        /// <param name="preFollowers">前回のステージで対戦相手だった人。</param>
        public void SetInfo(Friend[] preFollowers)
        {
            Init();

            var icons = this.MakeFriendIcons(preFollowers.Length);
            for (int iiFriend = 0; iiFriend < icons.Length; iiFriend++)
            {
                var icon = icons[iiFriend];
                // Icons can outnumber preFollowers because MakeFriendIcons returns every existing
                // child, so surplus indices get null and fall into the hidden branch.
                var friend = iiFriend < preFollowers.Length ? preFollowers[iiFriend] : null;

                if (friend != null && !friend.isFriend)
                {
                    icon.friend = friend;
                    icon.SetFollowButtonEnable(false);

                    // Inactive objects are included so the toggle is found even while the icon is
                    // still inactive.
                    var toggle = icon.GetComponentInChildren<Toggle>(true);
                    this._toggles.Add(toggle);
                    this._preFollowerList.Add(toggle, friend);
                    icon.gameObject.SetActive(true);
                }
                else
                {
                    icon.gameObject.SetActive(false);
                }
            }
        }

        private FriendIconControl[] MakeFriendIcons(int count)
        {
            // With 3 existing icons and count 5, createCount is 2 and 5 icons are returned; with 6
            // existing and count 4, all 6 are returned unchanged.
            var icons = new List<FriendIconControl>(_iconContent.GetComponentsInChildren<FriendIconControl>(true));
            if (icons.Count >= count)
            {
                return icons.ToArray();
            }

            var createCount = count - icons.Count;
            for (int ii = 0; ii < createCount; ii++)
            {
                var newIcon = Instantiate<FriendIconControl>(_iconTemp, _iconContent);
                icons.Add(newIcon);
            }
            return icons.ToArray();
        }

        /// <summary>
        /// フォローする人を返す
        /// </summary>
        public Dictionary<bool, List<Friend>> GetRequestFollowerList()
        {
            // Both keys are added up front so indexing by toggle.isOn never misses; true collects
            // the friends to follow and false the rest.
            var resultList = new Dictionary<bool, List<Friend>>();
            resultList.Add(true, new List<Friend>());
            resultList.Add(false, new List<Friend>());
            
            foreach (var toggle in this._preFollowerList.Keys)
            {
                resultList[toggle.isOn].Add(this._preFollowerList[toggle]);
            }
            return resultList;
        }
    }
}
