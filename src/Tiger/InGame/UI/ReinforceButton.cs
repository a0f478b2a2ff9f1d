/*
 * Binds a button to one own-team slot index. A click sends the SET_CHANGE_SUB command over Photon
 * with that index, then has the owner hide every reinforce button.
 */
using UnityEngine;
using UnityEngine.UI;
using Tiger.Photon;

namespace Tiger.InGame.UI
{
	/// <summary>
	/// Asks for the reserve tank to sortie into this button's team slot.
	/// </summary>
	public class ReinforceButton : MonoBehaviour
	{
		[SerializeField] private Button button;
		[SerializeField] private uint index;

		private ReinforceController owner;

		public void Register(ReinforceController owner)
		{
			this.owner = owner;
			if (null != button)
			{
				// Removed first, so registering twice still leaves only one listener.
				button.onClick.RemoveListener(OnClick);
				button.onClick.AddListener(OnClick);
			}
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		private void OnClick()
		{
			PhotonManager.Instance.Send_RpcCommand(RPCCommandCode.SET_CHANGE_SUB, true, TeamID.Own, index);
			if (null != owner)
			{
				owner.HideAll();
			}
		}
	}
}
