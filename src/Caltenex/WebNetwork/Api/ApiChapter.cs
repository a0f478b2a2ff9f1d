/*
 * Fetches chapter lists and unlocks limited-time event chapters. The list call replaces both the
 * regular and the event chapter lists. The unlock call replaces the event list and, in the same
 * reply, updates items and cash point.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiChapterList : ApiCore<ApiChapterList.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public List<NwoChapter> chapter_list;
			public List<NwoEventchapter> event_chapter_list;
		}

		/// <summary>
		/// Each list is replaced on its own. Put skips a null list, so a list missing from the
		/// reply leaves the one held untouched.
		/// </summary>
		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.chapter_list, NetRefChapterList.Replace);
				Put(replace.event_chapter_list, NetRefEventChapterList.Replace);
			}
		}
	}

	public class ApiChapterUnlocklimited : ApiCore<ApiChapterUnlocklimited.Response>
	{
		public class Response
		{
			public Replace replace;
			public Update update;
		}

		public class Replace
		{
			public List<NwoEventchapter> event_chapter_list;
		}

		public class Update
		{
			public List<NwoItem> item_list;
			public NwoCashpoint cash_point;
		}

		public ApiChapterUnlocklimited SetRequest(uint event_id)
		{
			Set("event_id", event_id);
			return this;
		}

		/// <summary>
		/// The replace section runs before the update section, so the event chapter list is already
		/// replaced when the item and cash point appliers run.
		/// </summary>
		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.event_chapter_list, NetRefEventChapterList.Replace);
			}
			var update = response.update;
			if (update != null) {
				Put(update.item_list, NetRefItemList.Update);
				Put(update.cash_point, NetRefCashPoint.UpdateCashPoint);
			}
		}
	}
}
