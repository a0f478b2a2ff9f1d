// Stand-in for Twitter Kit for Unity (TwitterKit.Unity, TwitterKit.Internal): a login answers
// not signed in (the failure callback) unless a test's own call has set Twitter.Session.
using System;
using UnityEngine;

namespace TwitterKit.Unity
{
	public class TwitterSession
	{
		public TwitterSession(long id)
		{
			this.id = id;
		}

		public long id;
	}

	public class ApiError
	{
	}

	public static class Twitter
	{
		static bool initialized;

		public static TwitterSession Session { get; set; }

		public static void Init()
		{
			initialized = true;
		}

		public static void LogIn(Action<TwitterSession> success, Action<ApiError> failure)
		{
			if (initialized && Session != null)
			{
				if (success != null) success(Session);
				return;
			}
			if (failure != null) failure(new ApiError());
		}
	}
}

namespace TwitterKit.Internal
{
	// The component the SDK puts in the first scene; it starts the kit.
	public class TwitterInit : MonoBehaviour
	{
		void Awake()
		{
			TwitterKit.Unity.Twitter.Init();
		}
	}
}
