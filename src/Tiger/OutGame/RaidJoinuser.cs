/*
 * Fills one participant row from an NwoRaidJoinuser: leader card icon, name, join count, total
 * damage and rank. A rank of i + 1 activates rankObj[i], while ranks at or above the array length
 * use the shared text badge; with three objects, rank 1 shows only its object and rank 4 shows
 * only the text.
 */
using UnityEngine;
using UnityEngine.UI;
using Message;
using Caltenex.WebNetwork;

namespace Tiger.OutGame
{
    public class RaidJoinuser : MonoBehaviour
    {
        [SerializeField] private CardIconControl cardIcon = null;
        [SerializeField] private Text nameText = null;
        [SerializeField] private Text rarticipatedNumText = null;
        [SerializeField] private Text totalDamageText = null;
        [SerializeField] private GameObject[] rankObj = null;
        [SerializeField] private GameObject normalRankObj = null;
        [SerializeField] private Text normalRankText = null;

        /// <summary>
        /// Null until SetData receives a non-null record.
        /// </summary>
        public NwoRaidJoinuser data { get; protected set; }

        public void SetData(NwoRaidJoinuser setJoinuser)
        {
            // A null record leaves the row showing its previous data.
            if (setJoinuser == null) return;
            data = setJoinuser;

            if (cardIcon)
            {
                // Luck and level are copied onto a new Card before it is assigned to the icon.
                var card = new Card(data.leader_card_uid);
                card.luck = data.leader_card_luck_level;
                card.level = data.leader_card_level;
                cardIcon.card = card;
            }
            if (nameText != null)
            {
                nameText.text = data.player_name;
            }
            if (rarticipatedNumText != null)
            {
                rarticipatedNumText.text = MessageManager.Instance.GetMessage(12957, data.join_count.ToString());
            }
            if (totalDamageText != null)
            {
                totalDamageText.text = MessageManager.Instance.GetMessage(12958, data.total_damage.ToString());
            }
            if (!rankObj.IsNullOrEmpty())
            {
                for (int i = 0; i < rankObj.Length; i++)
                {
                    if (rankObj[i] == null) continue;
                    rankObj[i].SetActive(data.ranking == i + 1);
                }
            }
            // Both badge parts are hidden first so a reused row never keeps an earlier rank; they
            // are shown again only when both are assigned.
            if (normalRankObj != null)
            {
                normalRankObj.SetActive(false);
            }
            if (normalRankText != null)
            {
                normalRankText.gameObject.SetActive(false);
            }
            if (normalRankObj != null && normalRankText != null)
            {
                if (rankObj.IsNullOrEmpty() ||
                    rankObj.Length <= data.ranking)
                {
                    normalRankObj.SetActive(true);
                    normalRankText.gameObject.SetActive(true);
                    normalRankText.text = MessageManager.Instance.GetMessage(18910, setJoinuser.ranking);
                }
            }
        }
    }
}
