/*
 * Serializable home event payload: an updated flag, an event gasha flag, and lists of
 * NwoHomeBanner, NwoMission and NwoEventchapter entries.
 */
using System;
using System.Collections.Generic;

namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoHomeEventInfo
	{
		public bool updated;
		public bool event_gasha_exists;
		public List<NwoHomeBanner> home_banner_list;
		public List<NwoMission> mission_list;
		public List<NwoEventchapter> event_chapter_list;
	}
}
