/*
 * Fills a club management panel from a Club: mark image, labeled master, name and member count,
 * id, and policy and approval text. Only the club master can type in the input field, and its
 * input also runs through ValidateInputText.Validation.
 */
using UnityEngine;
using UnityEngine.UI;
using Message;
using DBaccessor;

namespace Tiger
{
	namespace OutGame
	{
		public class ClubManagementControl : MonoBehaviour
		{
			public Image clubIcon;
            public Text clubMasterName;
            public Text clubName;
            public Text memberNum;
            public Text clubId;
            public ButtonAdapter copyButton;
            public ButtonAdapter introButton;
            public Text policy;
            public Text approval;
            public InputField inputField;
            public GuildControl guildCOntrol;

            public void Init(Club club)
            {
                inputField.interactable = guildCOntrol.isClubMaster();
                inputField.onValidateInput += ValidateInputText.Validation;
                ImageCache.SubscribeToImage(this.clubIcon, DB.Instance.ClubMarkInfo[club.mark_id].image);
                this.clubIcon.enabled = true;

                this.clubMasterName.text = "クラブ長：" + club.master.playerName;
                this.clubName.text = "クラブ名：" + club.name;
                // Message 12989 formatted with the count and the constant 30, after a fixed label.
                this.memberNum.text = "メンバー人数：" + Message.MessageManager.Instance.GetMessage(12989, club.member_count, 30);
                this.clubId.text = Message.MessageManager.Instance.GetMessage(12991, club.id);
                this.policy.text = GuildControl.debugPolicyString(club.policy_type);
                // Policy and approval text both come from GuildControl's string helpers, keyed by
                // the raw type value.
                this.approval.text = GuildControl.debugApproveString(club.approval_type);
            }
		}
	}
}
