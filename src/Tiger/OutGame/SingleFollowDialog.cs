/*
 * Shows one follower in a result dialog through a FriendIconControl with its follow button
 * disabled; null input changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    public class SingleFollowDialog : ResultDialogBase
    {
        [SerializeField] private FriendIconControl _icon;

        public void SetInfo(Friend preFollower)
        {
            if (preFollower == null) { return; }


            _icon.friend = preFollower;
            _icon.SetFollowButtonEnable(false);
        }

    }
}
