/*
 * Fetches the user's raids from the server and shows them. GoRaid requests the raid list and
 * changes to Raid_002 only when an answer arrives. Start then fetches the list again to set the
 * raid BP and rebuild one banner per raid. A tap on a banner fetches that raid's current
 * information and shows it in the detail dialog.
 */
using System.Collections;
using System.Collections.Generic;
using Caltenex.WebNetwork;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	/// <summary>
	/// The raid list screen (Raid_002): the way there after the server's raid list, the user's raids
	/// as banners that open the raid's details, and the raid BP it shows.
	/// </summary>
	public class RaidListControl : MonoBehaviour
	{
		public Text bpText;
		[SerializeField] private RaidListBanner bannerBase = null;
		[SerializeField] private RectTransform bannerStage = null;
		[SerializeField] private RaidDetailControl detail = null;

		uint nowBp;
		readonly List<RaidListBanner> banners = new List<RaidListBanner>();

		public static void GoRaid(GameObject owner, System.Action<bool> onEnd)
		{
			GameControl.current.StartCoroutine(GoRaidCoroutine(owner, onEnd));
		}

		static IEnumerator GoRaidCoroutine(GameObject owner, System.Action<bool> onEnd)
		{
			// success is set only by the callback, so a request that gets no answer leaves it
			// false.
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

		IEnumerator Start()
		{
			// bannerBase is the template that banners are cloned from, so it stays hidden.
			if (bannerBase != null) bannerBase.gameObject.SetActive(false);
			yield return ApiControl.RaidList(res =>
			{
				var replace = res.response.replace;
				if (replace == null) return;
				BpUpdate(replace.current_lp, replace.full_recovery_time);
				// Old banners are destroyed first, so a repeated answer does not leave duplicate
				// rows.
				banners.ForEach(b => Destroy(b.gameObject));
				banners.Clear();
				if (bannerBase == null || replace.raid_list == null) return;
				foreach (NwoRaid raid in replace.raid_list)
				{
					var banner = Instantiate(bannerBase, bannerStage);
					banner.Setup(raid, Open, null);
					banner.gameObject.SetActive(true);
					banners.Add(banner);
				}
			});
		}

		// The raid's details, as the server has them now.
		void Open(NwoRaid raid)
		{
			// Taps are ignored while the dialog is open, so a second answer cannot replace the
			// raid on show.
			if (detail == null || detail.IsOpen()) return;
			StartCoroutine(ApiControl.RaidInformation(raid.raid_id, res =>
			{
				var replace = res.response.replace;
				// A missing join list becomes an empty list, so Show always receives a list.
				if (replace != null) detail.Show(raid, replace.raid_information, replace.join_user_list ?? new List<NwoRaidJoinuser>());
			}));
		}

		public uint GetNowBp()
		{
			return nowBp;
		}

		public void BpUpdate(uint current_lp, uint full_recovery_time)
		{
			// The new value goes to three places: nowBp, the screen text and the header gauge.
			nowBp = current_lp;
			if (bpText != null) bpText.text = current_lp.ToString();
			var header = HeaderControl.GetRaidBP();
			if (header != null) header.SetBp(current_lp);
		}
	}
}
