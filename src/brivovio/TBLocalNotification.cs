/*
 * Schedules and cancels Android local notifications through a Java plugin class, using each Type's
 * integer value as the notification identifier.
 */
using UnityEngine;

namespace brivovio
{
	//ローカルプッシュ通知処理-----------------------------------------------------------------
	public class TBLocalNotification {
		//送信する通知のタイプ
		public enum Type {
			Stamina,				//スタミナマックス
			Max
		};

		//通知を送る
		public static void Send(Type type,string note, string title, string message, int add_seconds) {
			AndroidJavaObject notification = new AndroidJavaObject("jp.caltenex.localnotification.TBNotification");
			if (notification != null) {
				notification.Call("sendNotification", note, title, message, add_seconds, (int)type);
			}
		}

		//通知をキャンセルする
		public static void Cancel(Type type) {
			AndroidJavaObject notification = new AndroidJavaObject("jp.caltenex.localnotification.TBNotification");
			if (notification != null) {
				notification.Call("cancelNotification", (int)type);
			}
		}

		//通知を全部消す
		public static void CancelAll() {
			// Max serves as a count, so every value declared before it is cancelled. With only
			// Stamina, this is one call with id 0.
			for (int i = 0; i < (int)Type.Max; ++i) {
				Cancel((Type)i);
			}
		}
	};
}
