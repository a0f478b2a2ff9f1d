// Stand-in for AndroidJavaClass/AndroidJavaObject, answering as a device with no Android runtime: the
// player activity and its files folder, the external storage (each a folder under
// Application.persistentDataPath), a folder's free space, the default locale's country, and otherwise
// null objects and zero values. Void calls do nothing.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;
		readonly object[] args;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			this.args = args;
		}

		public void Call(string methodName, params object[] args) { }

		public T Call<T>(string methodName, params object[] args)
		{
			return Answer<T>(className + "." + methodName);
		}

		public void CallStatic(string methodName, params object[] args) { }

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Answer<T>(className + "." + methodName);
		}

		public T GetStatic<T>(string fieldName)
		{
			return Answer<T>(className + "." + fieldName);
		}

		public void Dispose() { }

		T Answer<T>(string member)
		{
			object answer = null;
			switch (member)
			{
				case "com.unity3d.player.UnityPlayer.currentActivity":
					answer = new AndroidJavaObject("android.app.Activity");
					break;
				case "android.app.Activity.getFilesDir":
					string files = Path.Combine(Application.persistentDataPath, "files");
					Directory.CreateDirectory(files);
					answer = new AndroidJavaObject("java.io.File", files);
					break;
				case "android.app.Activity.getContentResolver":
					answer = new AndroidJavaObject("android.content.ContentResolver");
					break;
				case "android.os.Environment.getExternalStorageDirectory":
					string storage = Path.Combine(Application.persistentDataPath, "sdcard");
					Directory.CreateDirectory(storage);
					answer = new AndroidJavaObject("java.io.File", storage);
					break;
				case "java.io.File.getAbsolutePath":
				case "java.io.File.toString":
					answer = args[0];
					break;
				// The free space of the volume holding the folder, counted in blocks of 4 KiB.
				case "android.os.StatFs.getAvailableBlocksLong":
					answer = new DriveInfo(Path.GetFullPath((string)args[0])).AvailableFreeSpace / 4096;
					break;
				case "android.os.StatFs.getBlockSizeLong":
					answer = 4096L;
					break;
				case "java.util.Locale.getDefault":
					answer = new AndroidJavaObject("java.util.Locale");
					break;
				case "java.util.Locale.getCountry":
					string culture = CultureInfo.CurrentCulture.Name;
					answer = culture.Contains("-") ? new RegionInfo(culture).TwoLetterISORegionName : "";
					break;
			}
			return answer is T ? (T)answer : default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
