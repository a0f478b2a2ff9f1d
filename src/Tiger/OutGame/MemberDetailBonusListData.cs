/*
 * Fills one row of the level bonus list with the reward a character unlocks at a given level. The
 * reward id comes from the character table, and its group, value and count come from the reward
 * table. The row then shows a formatted level label, a name or description, the reward icon and an
 * achieved marker.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    public class MemberDetailBonusListData : MonoBehaviour
    {
        public Text lvText;

        public Text textText;

        public RewardIconControl rewardIcon;

        public GameObject achievementObj;

        public void SetData(uint charaUid, int setLv, bool achievement)
        {
            if (lvText == null || textText == null || rewardIcon == null || achievementObj == null)
            {
                return;
            }

            var rewardUid = DBaccessor.DB.Instance.CharacterInfo.UnlockReward(charaUid, setLv);

            // A level without an unlock reward leaves the row's texts and icon as they were.
            if (rewardUid == 0)
            {
                return;
            }

            var reward = new Reward(DBaccessor.DB.Instance.RewardInfo.Group(rewardUid), DBaccessor.DB.Instance.RewardInfo.Value(rewardUid), DBaccessor.DB.Instance.RewardInfo.Num(rewardUid));

            if (reward == null)
            {
                return;
            }

            lvText.text = Message.MessageManager.Instance.GetMessage((uint)DBaccessor.MESSAGE_ID.OutGame.MEMBER_DETAIL_LV, new object[] { setLv.ToString() });

            // Items and gear show their name; every other reward group shows its display string.
            textText.text = (reward.Group == (uint)DBaccessor.REWARD_GROUP.Item || reward.Group == (uint)DBaccessor.REWARD_GROUP.Gear)
                ? reward.Name : reward.DisplayString;

            rewardIcon.Reward = reward;

            achievementObj.SetActive(achievement);
        }
    }
}
