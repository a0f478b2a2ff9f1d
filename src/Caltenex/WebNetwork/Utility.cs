/*
 * Helpers for server communication: building authentication strings and converting between Unix
 * seconds and DateTime. The shared ServerUnixTimeOffset is added to the local clock to give the
 * server's current time.
 */
using UnityEngine;
using System.IO;
using System.Security.Cryptography;
using System;
using System.Text;

namespace Caltenex.WebNetwork
{
	/// <summary>
	/// ネットワーク通信クラス
	/// </summary>
	internal static class Utility
	{
		//値設定系
		private static readonly DateTime UNIX_EPOCH = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);//1970年1月1日 0時0分0秒
		/// <summary>
		/// Seconds added to the local Unix time to get server time; at 0 the local clock is used
		/// unchanged.
		/// </summary>
		public static long ServerUnixTimeOffset = 0; 						//サーバー時間との誤差時間

		/// <summary>
		/// 認証キーを取得
		/// </summary>
		public static string GetAuthKey(string session_key, string token_key)
		{
			var strHasheValues = string.Empty;

			//RIPEMD160を生成
			var ripMD160 = new Org.BouncyCastle.Crypto.Digests.RipeMD160Digest();
			//ハッシュ値を計算するバイト列を作成する。
			var bytesSessionToken = System.Text.Encoding.UTF8.GetBytes(token_key + ":" + session_key);
			//ハッシュ値を計算する。
			var hashValue = new byte[ripMD160.GetDigestSize()];
			ripMD160.BlockUpdate(bytesSessionToken, 0, bytesSessionToken.Length);
			// DoFinal writes the 20-byte digest only after BlockUpdate has fed in all the input,
			// and the loop then turns it into 40 lowercase hex characters.
			ripMD160.DoFinal(hashValue, 0);
			for (int i = 0; i < hashValue.Length; i++)
			{
				//ハッシュ値を16進数に変換 
				strHasheValues = strHasheValues + string.Format("{0,0:x2}", hashValue[i]);
			}
			return strHasheValues;
		}

		public static string Authenticate(string user, string pass) 	//ユーザー名とパスワードを片方に付けて※サーバー側と合わせる※
		{
			//"username"と"password"をコロン(:)で繋いで、 
			//ISO-8859-1コードでバイト配列に変換しBase64でエンコード 
			var authInfo = user + ":" + pass;
			// Gives an HTTP Basic header value, for example "Basic " followed by the Base64 of
			// "user:pass".
			authInfo = "Basic " + System.Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(authInfo));
			return (authInfo);
		}

		/// <summary>
		/// UNIX時間からDateTimeに変換
		/// </summary>
		public static DateTime ToLocalTime(this long unixTime)
		{
			// Zero is treated as "unset" and maps to DateTime's default value; FromUnixTime has no
			// such special case.
			if(unixTime == 0) return new DateTime();
			return UNIX_EPOCH.AddSeconds(unixTime).ToLocalTime();
		}

		/// <summary>
		/// DateTimeからUNIX時間に変換（ローカルよりに）
		/// </summary>
		public static long ToUnixTime(this DateTime datetime)
		{
			var ret = (datetime.ToLocalTime() - UNIX_EPOCH).TotalSeconds;
			return (long)ret;
		}

		/// <summary>
		/// UNIX時間からDateTimeに変換
		/// </summary>
		public static DateTime FromUnixTime(this long unixTime)
		{
			return UNIX_EPOCH.AddSeconds(unixTime).ToLocalTime();
		}

		/// <summary>
		/// 現在のサーバー時間をUNIX時間で取得
		/// </summary>
		public static long NowServerUnixTime()
		{
			var ret = (DateTime.Now.ToLocalTime() - UNIX_EPOCH).TotalSeconds;
			var retLong = (long)ret;
			return retLong + ServerUnixTimeOffset;
		}

		/// <summary>
		/// Logs an assertion failure when the condition is false.
		/// </summary>
		public static void Assertion(bool condition, string message)
		{
			Debug.Assert(condition, message);
		}

		/// <summary>
		/// 現在のサーバー時間をDateTimeで取得
		/// </summary>
		public static DateTime NowServerDateTime()
		{
			// Goes through whole Unix seconds, so the returned time has no fraction of a second.
			var initDate = ToUnixTime(DateTime.Now);
			return FromUnixTime(initDate + ServerUnixTimeOffset);
		}
	}
}
