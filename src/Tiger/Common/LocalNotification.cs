using System;
using brivovio;
using Caltenex.WebNetwork;
using UnityEngine;

namespace Tiger.Common
{
	/// <summary>
	/// Keeps the device notification for a full stamina gauge in step with the player's stamina:
	/// reserved at each scene change while notifications are on, cancelled when they are off.
	/// </summary>
	public class LocalNotification : MonoBehaviour
	{
		static bool enable = true;

		public static void SetEnable(bool value)
		{
			enable = value;
			CheckReserve();
		}

		public static void CheckReserve()
		{
			TBLocalNotification.Cancel(TBLocalNotification.Type.Stamina);
			if (!enable || Data.Instance == null || Data.Instance.player == null)
			{
				return;
			}
			var stamina = Data.Instance.player.stamina;
			if (stamina.IsMax || stamina.interval <= 0)
			{
				return;
			}
			// Stamina is counted up from the last update, one point per interval.
			DateTime full = stamina.lastUpdateTime.AddSeconds((stamina.Max - stamina.lastUpdateValue) * stamina.interval);
			int seconds = (int)(full - Utility.NowServerDateTime()).TotalSeconds;
			if (seconds > 0)
			{
				TBLocalNotification.Send(TBLocalNotification.Type.Stamina, "Stamina", "Stamina", "Stamina is full.", seconds);
			}
		}
	}
}
