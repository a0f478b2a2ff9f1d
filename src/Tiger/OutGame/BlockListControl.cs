using UnityEngine;

namespace Tiger.OutGame
{
	/// <summary>
	/// The list of users the player has blocked, shown in the club screen's block list dialog.
	/// </summary>
	public class BlockListControl : GenericTableControl<FriendIconControl, Friend>
	{
		public void InitList()
		{
			StartCoroutine(ResetList(PlayerStatus.current.blockListFriend));
		}
	}
}
