/*
 * Keeps two costume lists in the shared network data and sorts received NwoCostumeInfo entries
 * into them by comparing costume_type with two values read from the common key-value table.
 * Respace empties both lists and then runs Insert, which appends matching entries. Update changes
 * only the isNew flag of entries already held.
 */
using System.Collections.Generic;
using Tiger.Common;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefCostume
	{
		/// <summary>
		/// This property and costume_list_body never return null: a missing list is replaced by an
		/// empty one and written back, so callers can Add without a check.
		/// </summary>
		private static List<NwoCostumeInfo> costume_list_hair
		{
			get
			{
				NetworkData networkData = Tiger.Common.Data.Instance.network_data;
				var p = Tiger.Common.Data.Instance.network_data.costume_list_hair ?? new List<NwoCostumeInfo>();
				networkData.costume_list_hair = p;
				return p;
			}
			set
			{
				Tiger.Common.Data.Instance.network_data.costume_list_hair = value;
			}
		}

		private static List<NwoCostumeInfo> costume_list_body
		{
			get
			{
				NetworkData networkData = Tiger.Common.Data.Instance.network_data;
				var p = Tiger.Common.Data.Instance.network_data.costume_list_body ?? new List<NwoCostumeInfo>();
				networkData.costume_list_body = p;
				return p;
			}
			set
			{
				Tiger.Common.Data.Instance.network_data.costume_list_body = value;
			}
		}

		public static void Respace(List<NwoCostumeInfo> data)
		{
			// Both lists are reset before Insert so that a full resend does not duplicate entries
			// kept from earlier calls.
			NetRefCostume.costume_list_hair = new List<NwoCostumeInfo>();
			NetRefCostume.costume_list_body = new List<NwoCostumeInfo>();
			NetRefCostume.Insert(data);
		}

		public static void Insert(List<NwoCostumeInfo> data)
		{
			if (data.IsNullOrEmpty<NwoCostumeInfo>())
			{
				return;
			}
			// Entries whose costume_type matches neither value are dropped; for example, if the
			// two values were 1 and 2, an entry of type 3 would be ignored.
			int value_int = DBaccessor.DB.Instance.CommonKeyValue.get_value_int(6000U);
			int value_int2 = DBaccessor.DB.Instance.CommonKeyValue.get_value_int(6001U);
			foreach (NwoCostumeInfo nwoCostumeInfo in data)
			{
				if (nwoCostumeInfo.costume_type == value_int)
				{
					NetRefCostume.costume_list_hair.Add(nwoCostumeInfo);
				}
				else if (nwoCostumeInfo.costume_type == value_int2)
				{
					NetRefCostume.costume_list_body.Add(nwoCostumeInfo);
				}
			}
		}

		public static void Update(List<NwoCostumeInfo> data)
		{
			if (data.IsNullOrEmpty<NwoCostumeInfo>())
			{
				return;
			}
			int value_int = DBaccessor.DB.Instance.CommonKeyValue.get_value_int(6000U);
			int value_int2 = DBaccessor.DB.Instance.CommonKeyValue.get_value_int(6001U);
			// Entries are matched by costume_uid inside the list chosen by their type; entries not
			// already held are skipped rather than added.
			foreach (NwoCostumeInfo costume_info in data)
			{
				if (costume_info != null)
				{
					NwoCostumeInfo nwoCostumeInfo = null;
					if (costume_info.costume_type == value_int)
					{
						nwoCostumeInfo = NetRefCostume.costume_list_hair.Find((NwoCostumeInfo listData) => listData.costume_uid == costume_info.costume_uid);
					}
					else if (costume_info.costume_type == value_int2)
					{
						nwoCostumeInfo = NetRefCostume.costume_list_body.Find((NwoCostumeInfo listData) => listData.costume_uid == costume_info.costume_uid);
					}
					if (nwoCostumeInfo != null)
					{
						nwoCostumeInfo.isNew = costume_info.isNew;
					}
				}
			}
		}
	}
}
