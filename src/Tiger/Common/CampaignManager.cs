using System.Collections.Generic;
using Caltenex.WebNetwork;

namespace Tiger.Common
{
	/// <summary>
	/// A campaign the server announced: its type (CAMPAIGNDEFS), the battle mode it applies to and
	/// its end time.
	/// </summary>
	public class Campaign
	{
		NwoCampaign data;

		public Campaign(NwoCampaign data)
		{
			this.data = data;
		}

		public uint TypeId { get { return data.type_id; } }

		public int AdaptType { get { return data.adapt_type; } }

		public bool IsOpen { get { return data.end_date > Utility.NowServerUnixTime(); } }

		public string Message { get { return global::Message.MessageManager.Instance.GetMessage(data.message_id); } }
	}

	public static class CampaignManager
	{
		static List<Campaign> campaigns = new List<Campaign>();

		public static void SetNwoCampaign(List<NwoCampaign> list)
		{
			campaigns = list.ConvertAll(a => new Campaign(a));
		}

		/// <summary>
		/// Whether a campaign of this type runs now; an adaptType of -1 accepts any battle mode.
		/// </summary>
		public static bool IsCampaign(uint typeId, int adaptType = -1)
		{
			return campaigns.Exists(a => a.TypeId == typeId && a.IsOpen && (adaptType == -1 || a.AdaptType == adaptType));
		}

		/// <summary>
		/// The running campaign of this type, or null.
		/// </summary>
		public static Campaign GetCampaign(uint typeId)
		{
			return campaigns.Find(a => a.TypeId == typeId && a.IsOpen);
		}
	}
}
