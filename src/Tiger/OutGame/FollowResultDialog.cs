/*
 * Lists the outcome of follow requests as friend icons, with successes first and then failures.
 * Each filled icon has its follow button disabled and shows a failure mark only for failures.
 * Icons already under the content transform are reused and the shortfall is cloned from the
 * template, so later calls reuse the grown pool.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tiger.OutGame
{
    public class FollowResultDialog : ResultDialogBase
    {
        [SerializeField]
        private RectTransform _iconContent;
        [SerializeField]
        private FriendIconControl _iconTemp;

        /// <summary>
        /// SetInfo
        /// </summary>
        public void SetInfo(Friend success, Friend failure)
        {
            // Wraps single friends into one-element arrays; a null friend still takes a slot,
            // which SetFriendInfo then hides.
            SetInfo(new Friend[] { success }, new Friend[] { failure });
        }

        /// <summary>
        /// SetInfo
        /// </summary>
        public void SetInfo(Friend[] success, Friend[] failure)
        {
            // Null or empty arrays count as zero. Example: 2 successes and 1 failure give 3 icons,
            // and index 2 maps to failure[0].
            var resultCount = success.IsNullOrEmpty() ? 0 : success.Length;
            var failureCount = failure.IsNullOrEmpty() ? 0 : failure.Length;
            var totalCount = resultCount + failureCount;
            var icons = MakeFriendIcons(totalCount);

            for (var i = 0; i < totalCount; i++)
            {
                var currentIcon = icons[i];
                if (i < resultCount)
                {
                    SetFriendInfo(currentIcon, success[i], true);
                }
                else
                {
                    SetFriendInfo(currentIcon, failure[i - resultCount], false);
                }
            }
        }

        private FriendIconControl[] MakeFriendIcons(int count)
        {
            // Inactive children are included so icons hidden by an earlier call are found and
            // reused.
            var icons = new List<FriendIconControl>(_iconContent.GetComponentsInChildren<FriendIconControl>(true));
            if (icons.Count >= count)
            {
                // Icons beyond totalCount are returned hidden.
                for (var i = count; i < icons.Count; i++)
                {
                    icons[i].gameObject.SetActive(false);
                }
                return icons.ToArray();
            }

            var diff = count - icons.Count;
            // Only the shortfall is instantiated: 3 existing icons and a count of 5 add 2 clones,
            // and the returned array holds all 5.
            for (var i = 0; i < diff; i++)
            {
                icons.Add(Instantiate(_iconTemp, _iconContent));
            }
            return icons.ToArray();
        }

        private void SetFriendInfo(FriendIconControl icon, Friend info, bool isSuccess)
        {
            if (info != null)
            {
                icon.friend = info;
                icon.SetFollowButtonEnable(false);
                var result = icon.GetComponentInChildren<FollowResultIconControl>();
                if (result != null)
                {
                    result.SetState(isSuccess);
                }
                icon.gameObject.SetActive(true);
            }
            else
            {
                icon.gameObject.SetActive(false);
            }
        }
    }
}
