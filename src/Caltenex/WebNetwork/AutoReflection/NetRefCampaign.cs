/*
 * Passes a server campaign list to CampaignManager; a null or empty list is ignored and existing
 * campaigns stay.
 */
using System.Collections.Generic;
using Tiger.Common;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefCampaign
	{
		public static void Replace(List<NwoCampaign> data)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
			CampaignManager.SetNwoCampaign(data);
		}
	}
}
