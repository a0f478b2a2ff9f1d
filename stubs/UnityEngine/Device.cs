// Stand-in for Unity's device types: Screen, SystemInfo, orientations, sleep timeout, web cameras,
// the clipboard and the legacy NetworkConnectionError. The screen is a 1920x1080 landscape display
// with one back camera.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum ScreenOrientation { LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

	public enum DeviceOrientation { Unknown = 0, LandscapeLeft = 3, LandscapeRight = 4 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get { return 1920; } }

		public static int height { get { return 1080; } }

		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

		public static bool autorotateToPortrait { get; set; }

		public static bool autorotateToPortraitUpsideDown { get; set; }

		public static bool autorotateToLandscapeLeft { get; set; } = true;

		public static bool autorotateToLandscapeRight { get; set; } = true;

		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }

		public static string deviceModel { get { return Environment.MachineName; } }

		public static bool supportsGyroscope { get { return false; } }
	}

	public struct WebCamDevice
	{
		public string name { get; set; }
		public bool isFrontFacing { get; set; }
	}

	// One back camera is attached; its picture is blank, the size of the screen, upright.
	public class WebCamTexture : Texture
	{
		public WebCamTexture(string deviceName)
		{
			width = Screen.width;
			height = Screen.height;
		}

		public static WebCamDevice[] devices { get { return new[] { new WebCamDevice { name = "Camera 0", isFrontFacing = false } }; } }

		public int videoRotationAngle { get { return 0; } }

		public void Play() { }

		public void Stop() { }
	}

	// The clipboard is kept in the process: no system clipboard is reached.
	public static class GUIUtility
	{
		public static string systemCopyBuffer { get; set; } = "";
	}

	public enum NetworkConnectionError { NoError = 0, ConnectionFailed = 15 }
}
