// Stand-in for the Facebook SDK (Facebook.Unity): Init succeeds at once, and a login answers
// not signed in (cancelled) unless a test's own call has set AccessToken.CurrentAccessToken.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result);

	public interface ILoginResult
	{
		string Error { get; }
		bool Cancelled { get; }
	}

	public class AccessToken
	{
		public AccessToken(string userId)
		{
			UserId = userId;
		}

		public static AccessToken CurrentAccessToken { get; set; }

		public string UserId { get; private set; }
	}

	public static class FB
	{
		class LoginResult : ILoginResult
		{
			public string Error { get; set; }
			public bool Cancelled { get; set; }
		}

		public static bool IsInitialized { get; private set; }

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
		{
			IsInitialized = true;
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void ActivateApp()
		{
			Debug.Log("[Facebook] app activated");
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			// No dialog is shown here and CurrentAccessToken is never set, unlike the Facebook
			// SDK, whose login asks the user and sets the token on success.
			var result = new LoginResult { Cancelled = AccessToken.CurrentAccessToken == null };
			if (callback != null)
				callback(result);
		}
	}
}
