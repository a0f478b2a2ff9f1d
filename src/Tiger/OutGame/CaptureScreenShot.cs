namespace Tiger.OutGame
{
	using System.Collections;
	using UnityEngine;

	/// <summary>
	/// スクリーンショット撮影クラス.
	/// </summary>
	public class CaptureScreenShot : MonoBehaviour
	{
		/// <summary>
		/// キャプチャー画像のサイズバッファー.
		/// </summary>
		private const long SIZE_BUFF = 1024 * 10;

		/// <summary>
		/// カメラ権限.
		/// </summary>
		private const string Permission_Camera = "android.permission.CAMERA";

		/// <summary>
		/// ストレージ権限.
		/// </summary>
		private const string Permission_Storage = "android.permission.WRITE_EXTERNAL_STORAGE";

		/// <summary>
		/// スクリーンショット使用テクスチャー.
		/// </summary>
		[SerializeField]
		private Texture2D texBuff;

		/// <summary>
		/// 再生中?
		/// </summary>
		/// <value>The playing.</value>
		public bool playing { get; protected set; }

		/// <summary>
		/// スクリーンショット撮影&保存.
		/// パブリックストレージへ保存
		/// </summary>
		public void ScreenShot()
		{
			// Blocks overlapping captures. The flag is cleared on the low-space path, when the
			// file cannot be written, or at the end of ScanMedia. texBuff stays null until Start
			// has run.
			if (playing || texBuff == null)
			{
				return;
			}

			playing = true;
			texBuff.ReadPixels(
				new Rect(0, 0, Screen.width, Screen.height),
				0,
				0);
			texBuff.Apply();
			byte[] pngData = texBuff.EncodeToPNG();
			long size = GetCanSaveSize();
			// Free space must exceed the PNG size plus SIZE_BUFF (10240 bytes). For example, a
			// 2,000,000-byte PNG needs more than 2,010,240 free bytes. Free space is measured on
			// the volume holding Application.temporaryCachePath.
			if (size <= pngData.Length + SIZE_BUFF)
			{
				string title = Message.MessageManager.Instance.GetMessage(19940);
				string body = Message.MessageManager.Instance.GetMessage(19939);
				HeaderControl.ShowAlertDialog(title, body, "OK", null, false);
				// Reset so that a later call is not blocked after the warning.
				this.playing = false;
				return;
			}

			CaptureScreenShotAndroid(pngData);
		}

		/// <summary>
		/// カメラ権限が一度も許可を求めていません?
		/// </summary>
		/// <returns><c>true</c>, if permissions not determined camera was ised, <c>false</c> otherwise.</returns>
		public bool IsPermissionsNotDeterminedCamera()
		{
			// Returns true whenever the permission is not currently granted, including after a
			// denial.
			return !IsPermissionsCameraAndroid();
		}

		/// <summary>
		/// ストレージ権限が一度も許可を求めていません?
		/// </summary>
		/// <returns><c>true</c>, if permissions not determined is ised, <c>false</c> otherwise.</returns>
		public bool IsPermissionsNotDeterminedStorage()
		{
			return !IsPermissionsStorageAndroid();
		}

		/// <summary>
		/// カメラ使用権限あり？
		/// </summary>
		/// <returns><c>true</c>, if permissions camera was ised, <c>false</c> otherwise.</returns>
		public bool IsPermissionsCamera()
		{
			return IsPermissionsCameraAndroid();
		}

		/// <summary>
		/// ストレージ使用権限あり？
		/// </summary>
		/// <returns><c>true</c>, if permissions is ised, <c>false</c> otherwise.</returns>
		public bool IsPermissionsStorage()
		{
			return IsPermissionsStorageAndroid();
		}

		/// <summary>
		/// カメラ使用権限を要求.
		/// </summary>
		public void RequestPermissionCamera()
		{
			RequestPermissionCameraAndroid();
		}

		/// <summary>
		/// ストレージ使用権限を要求.
		/// </summary>
		public void RequestPermissionStorage()
		{
			RequestPermissionStorageAndroid();
		}

		/// <summary>
		/// 保存可能なサイズ取得.
		/// </summary>
		/// <returns>The can save size.</returns>
		public long GetCanSaveSize()
		{
			return GetCanSaveSizeAndroid();
		}

		/// <summary>
		/// スクショ保存時のファイル名取得.
		/// </summary>
		/// <returns>The image name.</returns>
		private static string GetImageName()
		{
			// Uses server time down to milliseconds. Two captures in the same millisecond would
			// get the same name, and FileMode.Create overwrites the earlier file.
			var now = Caltenex.WebNetwork.Utility.NowServerDateTime();
			string name = 
				$"{now.Year}_{now.Month}_{now.Day}_{now.Hour}_{now.Minute}_{now.Second}_{now.Millisecond}.png";
			return name;
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start()
		{
			// Sized to the screen once, at Start. RGB24 without mipmaps keeps the buffer to colour
			// data only.
			texBuff = new Texture2D(
				Screen.width,
				Screen.height,
				TextureFormat.RGB24,
				false);
		}

		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		private void OnDestroy()
		{
			if (texBuff == null)
			{
				return;
			}

			// A texture created with new is not freed with the component, so it is destroyed here.
			Destroy(texBuff);
		}

		/// <summary>
		/// Captures the screen shot android.
		/// </summary>
		/// <param name="pngData">Pnd data.</param>
		private void CaptureScreenShotAndroid(byte[] pngData)
		{
			string imgPath = string.Empty;
			using (var environment = new AndroidJavaClass("android.os.Environment"))
			{
				using (var environmentDirectory =
					environment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
				{
					// Builds the camera folder under the external storage root.
					imgPath = environmentDirectory.Call<string>("toString") + "/DCIM/Camera";
				}
			}

			try
			{
				if (!System.IO.Directory.Exists(imgPath))
				{
					System.IO.Directory.CreateDirectory(imgPath);
				}

				var now = Caltenex.WebNetwork.Utility.NowServerDateTime();
				var name = GetImageName();
				imgPath = imgPath + "/" + name;
				// The shutter sound plays before the file is written.
				var sound = new AndroidJavaObject("android.media.MediaActionSound");
				sound.Call ("play", new object[]{sound.GetStatic<int>("SHUTTER_CLICK")});
				using (var fileStream = new System.IO.FileStream(
					imgPath,
					System.IO.FileMode.Create,
					System.IO.FileAccess.Write))
				{
					using (var writer = new System.IO.BinaryWriter(fileStream))
					{
						writer.Write(pngData);
						writer.Close();
					}

					fileStream.Close();
				}
			}
			catch
			{
				this.playing = false;
				throw;
			}

			StartCoroutine(ScanMedia(imgPath));
		}

		/// <summary>
		/// Scans the media.
		/// </summary>
		/// <returns>The media.</returns>
		/// <param name="filePath">File path.</param>
		private IEnumerator ScanMedia(string filePath)
		{
			// Waits one frame, so the scan request is issued on a later frame than the file write.
			yield return null;
			using (var playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (var playerActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					using (var context = playerActivity.Call<AndroidJavaObject>("getApplicationContext"))
					{
						using (var scanClass = new AndroidJavaClass("android.media.MediaScannerConnection"))
						{
							// The callback is null, so scan completion is not observed.
							scanClass.CallStatic("scanFile", context, new string[] { filePath }, new string[] { "image/png" }, null);
						}
					}
				}
			}
			// Cleared only after the scan request is issued, so ScreenShot stays blocked for at
			// least one frame after the file is written.
			this.playing = false;
		} 

		/// <summary>
		/// Android プラットフォームのカメラ権限に対し有効になっているか調べる.
		/// </summary>
		/// <returns><c>true</c>, if permissions camera android was ised, <c>false</c> otherwise.</returns>
		private bool IsPermissionsCameraAndroid()
		{
			return CheckPermissions(CaptureScreenShot.Permission_Camera);
		}

		/// <summary>
		/// Android プラットフォームのストレージ権限に対し有効になっているか調べる.
		/// </summary>
		/// <returns><c>true</c>, if permissions storage android was ised, <c>false</c> otherwise.</returns>
		private bool IsPermissionsStorageAndroid()
		{
			return CheckPermissions(CaptureScreenShot.Permission_Storage);
		}

		/// <summary>
		/// Requests the permission camera android.
		/// </summary>
		private void RequestPermissionCameraAndroid()
		{
			RequestPermission(CaptureScreenShot.Permission_Camera);
		}

		/// <summary>
		/// Requests the permission storage android.
		/// </summary>
		private void RequestPermissionStorageAndroid()
		{
			RequestPermission(CaptureScreenShot.Permission_Storage);
		}

		/// <summary>
		/// Checks the permissions.
		/// </summary>
		/// <returns><c>true</c>, if permissions was checked, <c>false</c> otherwise.</returns>
		/// <param name="permission">Permission.</param>
		private bool CheckPermissions(string permission)
		{
			using (var playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (var playerActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					using (var checker = new AndroidJavaClass("android.support.v4.content.ContextCompat"))
					{
						// Zero is Android's PackageManager.PERMISSION_GRANTED, so any other result
						// counts as not granted.
						return 0 == checker.CallStatic<int>("checkSelfPermission", playerActivity, permission);
					}
				}
			}
		}

		/// <summary>
		/// Requests the permission.
		/// </summary>
		/// <param name="permissiions">Permissiions.</param>
		private void RequestPermission(string permissiions)
		{
			using (var playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (var playerActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					// Request code 0. The call returns before the user answers, and the result is
					// not handled in this class.
					playerActivity.Call("requestPermissions", new string[] { permissiions }, 0);
				}
			}
		}

		/// <summary>
		/// 保存可能なサイズ取得.
		/// </summary>
		/// <returns>The can save size.</returns>
		public static long GetCanSaveSizeAndroid()
		{
			AndroidJavaObject statusFs =
				new AndroidJavaObject("android.os.StatFs", Application.temporaryCachePath);
			long block = statusFs.Call<long>("getAvailableBlocksLong");
			long size = statusFs.Call<long>("getBlockSizeLong");
			// Block count times block size, for example 1,000,000 × 4096 = 4,096,000,000 bytes.
			return block * size;
		}
	}
}
