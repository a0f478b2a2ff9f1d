/*
 * Holds the client's networking state: server addresses, version strings, authentication keys,
 * account-transfer values, costume and room lists, the PvP league, and the chapter_id and
 * battle_mode that the stage handlers read. The NetRef handlers write into the instance reached
 * through Data.Instance.network_data.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork;

namespace Tiger.Common
{
	public class NetworkData
	{
		/// <summary>
		/// This value is static, so each new NetworkData copies base_url as it stands at
		/// construction into url and res_url.
		/// </summary>
		public static string base_url = "https://api.game-server.example";

		public string new_res_version;

		public long server_time;

		public string tos_version;

		public string privacy_version;

		public string app_version = string.Empty;

		public string res_version = string.Empty;

		public string url = NetworkData.base_url;

		public string res_url = NetworkData.base_url;

		public string master_server_addr = string.Empty;

		public string token_key;

		public string session_key;

		public string auth_key;

		public string retrans_key;

		public string uuid;

		public string room_name = string.Empty;

		public string id_password = string.Empty;

		public string inheritance_id = string.Empty;

		public List<NwoCostumeInfo> costume_list_hair;

		public List<NwoCostumeInfo> costume_list_body;

		public int costume_hair_uid;

		public int costume_body_uid;

		public List<NwoRoom> room_list;

		public NwoUserleague userPvPLeague;

		public uint world_map_schoolship_resource_id;

		public int platform_id;

		public int compensation_coin_num;

		public bool is_other_platform;

		public uint chapter_id;

		public uint battle_mode;

		/// <summary>
		/// This list can be null; the talk handlers create a list and store it here on first
		/// access.
		/// </summary>
		public List<NwoTalkinfo> talk_info_list;

		public NwoConfiguration nwoConfiguration;
	}
}
