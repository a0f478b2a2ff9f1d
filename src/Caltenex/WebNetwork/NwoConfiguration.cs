/*
 * Serializable settings record holding integer volumes and mute flags for three audio channels,
 * plus push-notification, auto-battle extra and scenario-skip toggles.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoConfiguration
	{

		public int bgm_volume;
		public int se_volume;
		public int voice_volume;
		public bool is_bgm_mute;
		public bool is_se_mute;
		public bool is_voice_mute;		
		public bool is_push_notification;
		public bool is_battle_use_extra_on_auto;
		public bool is_scenario_skip;
	}
}
