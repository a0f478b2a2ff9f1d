using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	/// <summary>
	/// The raid list screen (Raid_002): the way there after the server's raid list, and the raid BP it shows.
	/// </summary>
	public class RaidListControl : MonoBehaviour
	{
		public Text bpText;

		uint nowBp;

		public static void GoRaid(GameObject owner, System.Action<bool> onEnd)
		{
			GameControl.current.StartCoroutine(GoRaidCoroutine(owner, onEnd));
		}

		static IEnumerator GoRaidCoroutine(GameObject owner, System.Action<bool> onEnd)
		{
			bool success = false;
			yield return ApiControl.RaidList(_ => success = true);
			if (success)
			{
				OnBack();
			}
			else if (GameControl.current.blockObject == owner)
			{
				GameControl.SetBlockObject(null);
			}
			if (onEnd != null) onEnd(success);
		}

		// Back from a screen opened from the raid list.
		public static void OnBack()
		{
			GameControl.GotoScene("Raid_002", true, true, false, HeaderControl.StaminaType.RaidBP, 10000, 0, true, 15f, 100f, null);
		}

		public uint GetNowBp()
		{
			return nowBp;
		}

		public void BpUpdate(uint current_lp, uint full_recovery_time)
		{
			nowBp = current_lp;
			if (bpText != null) bpText.text = current_lp.ToString();
		}
	}
}
