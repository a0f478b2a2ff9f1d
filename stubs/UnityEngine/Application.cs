// Stand-in for UnityEngine.Application: data folders from the engine's settings, frame rate, quitting.
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

		internal static string dataPath = "";
		internal static string assetsPath = "";
		internal static bool quit;

		public static string persistentDataPath { get { return dataPath; } }

		public static string streamingAssetsPath { get { return Path.Combine(assetsPath, "StreamingAssets"); } }

		public static string temporaryCachePath
		{
			get
			{
				string path = Path.Combine(dataPath, "cache");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>
		/// Fixed values here; Unity returns the version and product name from the player settings.
		/// </summary>
		public static string version { get { return "1.0"; } }

		public static string productName { get { return "Game"; } }

		public static int targetFrameRate { get; set; } = -1;

		public static bool isPlaying { get { return true; } }

		public static bool genuine { get { return true; } }

		public static bool genuineCheckAvailable { get { return false; } }

		/// <summary>
		/// Only logged here; Unity opens the address.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		public static void Quit() { quit = true; }

		// This player has no advertising identifier: the answer says so on the next frame.
		public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
		{
			EngineLoop.NextFrame(() => delegateMethod("", false, "advertising identifier not available"));
			return true;
		}
	}
}
