/*
 * When the server marks home event info as updated, applies it to the current player: it sets the
 * event gasha badge and passes chapters, missions and home banners to their own handlers. Banners
 * are kept in the shared player data and reached through a private property.
 */
using System;
using System.Collections.Generic;
using Tiger.Common;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefHomeEventInfo
	{
		private static List<HomeBanner> homeBannerList
		{
			get
			{
				return Data.Instance.player.homeBannerList;
			}
			set
			{
				Data.Instance.player.homeBannerList = value;
			}
		}

		public static void Replace(NwoHomeEventInfo data)
		{
			if (!data.updated)
			{
				return;
			}

			PlayerStatus.current.gashaEventBadge.Value = data.event_gasha_exists;
            NetRefEventChapterList.Replace(data.event_chapter_list);
            NetRefMissionList.Replace(data.mission_list);
			ReplaceHomeBannerList(data.home_banner_list);
		}

		public static void ReplaceHomeBannerList(List<NwoHomeBanner> banner_list)
		{
			// Because the list is cleared first, an empty or null banner_list leaves no banners;
			// otherwise a new list without null entries replaces the old one.
			NetRefHomeEventInfo.homeBannerList.Clear();
			if (banner_list.IsNullOrEmpty<NwoHomeBanner>())
			{
				return;
			}
			List<HomeBanner> list = new List<HomeBanner>();
			for (int i = 0; i < banner_list.Count; i++)
			{
				NwoHomeBanner nwoHomeBanner = banner_list[i];
				if (nwoHomeBanner != null)
				{
					list.Add(new HomeBanner(nwoHomeBanner));
				}
			}
			NetRefHomeEventInfo.homeBannerList = list;
		}
	}
}
