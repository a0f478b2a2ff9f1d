/*
 * On Awake, initializes the GrowthPush client for the production environment, requests a push
 * device token, tracks a Launch event and reads the current device token.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

namespace Tiger.Common
{
	public class GrowthPushComponent : MonoBehaviour
	{
		string _deviceToken = null;

		void Awake()
		{
			// GrowthPushを起動
			GrowthPush.GetInstance().Initialize ("YOUR_GROWTHPUSH_APPLICATION_ID",
										 "YOUR_GROWTHPUSH_CREDENTIAL_ID",
										 GrowthPush.Environment.Production);	
			

			//プッシュトークンをリクエスト
			GrowthPush.GetInstance().RequestDeviceToken("YOUR_SENDER_ID");
			GrowthPush.GetInstance().TrackEvent("Launch");
			//プッシュトークンを取得
			_deviceToken = GrowthPush.GetInstance().GetDeviceToken();
		}
	}
}
