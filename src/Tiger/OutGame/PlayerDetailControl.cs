/*
 * Shows a club member's icon and turns on the block text only when that member's friend id is in
 * the current player's friend block list.
 */
namespace Tiger.OutGame
{
	using System.Linq;
	using UnityEngine;

	public class PlayerDetailControl : MonoBehaviour 
	{
		public ClubMemberIconControl clubMemberIconControl;
		public UnityEngine.UI.Text blockText;

		public void Init(ClubMember clubMember)
		{
			clubMemberIconControl.clubMember = clubMember;
			blockText.enabled = PlayerStatus.current.blockListFriend.Select(a => a.friendId).ToList().Contains(clubMember.friend_team.player.friendId); 
		}
	}
}
