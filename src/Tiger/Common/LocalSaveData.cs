/*
 * Holds the player's locally saved settings and progress, and reads and writes them as encrypted
 * JSON in the Android app's files directory. Save serialises the live copy in
 * Data.Instance.local_save with JsonUtility, encrypts it with Crypto and overwrites the file.
 * LoadData reverses these steps, and Load also installs the result and pushes the volumes and the
 * push setting to their managers. Setters such as SetTosOk, SetTutorialProgress and listMode save
 * at once, so each change costs a full encrypt and write. The file name is also built from Crypto
 * output, so it depends on CryptoKey and CryptoPass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using brivovio;
using Tiger.OutGame;
using static Tiger.OutGame.ListControl;
using UnityEngine;

namespace Tiger.Common
{
	[Serializable]
	public class LocalSaveData
	{
		public string uuid;

		/// <summary>
		/// IsEmpty tests only this field, so a save without a token key counts as empty.
		/// </summary>
		public string token_key;

		public bool user_policy_ok;

		public long user_profile_id;

		public string tos_version;

		public string privacy_version;

		/// <summary>
		/// Values below 10000 make IsTutorial return true; see TutorialProgress for a named step.
		/// </summary>
		public uint tutorial_progress;

		public string app_version;

		public string res_version;

		/// <summary>
		/// The mute flags force the GetVolume methods to return 0 unless isDirect is true, and the
		/// stored volume is kept.
		/// </summary>
		public bool bgm_mute;

		public bool se_mute;

		public bool voice_mute;

		public bool battle_use_extra_on_auto;

		public bool battle_double_speed;

		public bool battle_auto_enabled;

		/// <summary>
		/// A new save starts all three volumes at 1.
		/// </summary>
		public float bgm_volume = 1f;

		public float se_volume = 1f;

		public float voice_volume = 1f;

		public List<HomeSDCharaControl.SDCharaSetDataList> sdCharaSetDataList;

		public long sdCharaSetDataUpdate;

		public int multiDeckIndex;

		public int multiTeamIndex;

		public bool scenario_skip = true;

		/// <summary>
		/// Push notification starts on. Load re-applies this value to GrowthPush and
		/// LocalNotification without saving.
		/// </summary>
		public bool push_notification = true;

		public bool is_chat_agreement;

		/// <summary>
		/// SerializeField lets JsonUtility store this private field. Code reaches it through
		/// listMode, whose setter saves.
		/// </summary>
		[SerializeField]
		private ListMode _listMode;

		public bool is_cardList;

		public string card_sort;

		public List<string> card_filter_rarity;

		public List<string> card_filter_type;

		public bool card_descending;

		public string tank_sort;

		public bool tank_descending;

		public bool is_unlockMulti;

		public bool is_unlockWalk;

		public bool is_unlockMatch;

		public bool is_unlockGuild;

		private const string CryptoKey = "CRYPTO_KEY_PLACEHOLDER";

		private const string CryptoPass = "CRYPTO_PASS_PLACEHOLDER";

		/// <summary>
		/// One shared instance encrypts and decrypts the file content and also produces the file
		/// name.
		/// </summary>
		private static TBCryptoAES Crypto = new TBCryptoAES(CryptoKey, CryptoPass);

		public BattleMode battle_mode = new BattleMode();

		/// <summary>
		/// Reads through Data.Instance, so it reflects whatever Load or Delete last assigned there.
		/// </summary>
		public static LocalSaveData Instance => Data.Instance.local_save;

		/// <summary>
		/// Cached by the first GetPath call; null means the path is not resolved yet.
		/// </summary>
		private static string _persistentDataPath = null;

		public static void Save()
		{
			// Save serialises Data.Instance.local_save, not this. An instance setter therefore
			// persists its change only when it is called on that same object.
			string source = JsonUtility.ToJson(Data.Instance.local_save);
			byte[] bytes = Encoding.UTF8.GetBytes(source);
			byte[] bytes2 = Crypto.Transform(bytes, TBCryptoAES.Mode.Encrypt);
			string path = GetPath();
			// WriteAllBytes replaces any existing file in full.
			File.WriteAllBytes(path, bytes2);
		}

		public static LocalSaveData LoadData()
		{
			string path = GetPath();
			FileInfo fileInfo = new FileInfo(path);
			// A missing file gives null, not a default object.
			if (!fileInfo.Exists)
			{
				return null;
			}
			byte[] bytes = File.ReadAllBytes(path);
			byte[] bytes2 = Crypto.Transform(bytes, TBCryptoAES.Mode.Decrypt);
			string json = Encoding.UTF8.GetString(bytes2);
			return JsonUtility.FromJson<LocalSaveData>(json);
		}

		public static bool Load()
		{
			string path = GetPath();
			FileInfo fileInfo = new FileInfo(path);
			if (!fileInfo.Exists)
			{
				return false;
			}
			// The loaded object must be installed before the sound calls, because Instance reads
			// from Data.Instance.local_save.
			Data.Instance.local_save = LoadData();
			Sound.SoundManager.SetVolumeBGM(Instance.GetVolumeBGM());
			Sound.SoundManager.SetVolumeSE(Instance.GetVolumeSE());
			Sound.SoundManager.SetVolumeVoice(Instance.GetVolumeVoice());
			// Passing save as false avoids writing the file straight back during the load.
			Instance.SetPushNotification(Instance.push_notification, false);
			return true;
		}

		public static void Delete()
		{
			string path = GetPath();
			Debug.LogWarning("セーブデータを削除します: " + path);
			File.Delete(path);
			if (Data.Instance != null)
			{
				// The fresh default object has no token_key, so IsEmpty becomes true after a
				// delete.
				Data.Instance.local_save = new LocalSaveData();
			}
		}

		public static string GetPath()
		{
			// The activity's files directory is resolved once through the Java bridge and cached;
			// each using block disposes its Java proxy.
			if (_persistentDataPath == null)
			{
				using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					using (AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity"))
					{
						using (AndroidJavaObject androidJavaObject2 = androidJavaObject.Call<AndroidJavaObject>("getFilesDir", Array.Empty<object>()))
						{
							_persistentDataPath = androidJavaObject2.Call<string>("getAbsolutePath", Array.Empty<object>());
						}
					}
				}
			}
			// Path.GetFileName keeps only the part after any separator, and the hex name contains
			// none.
			return Path.Combine(_persistentDataPath, Path.GetFileName(GetFileName()));
		}

		public static string GetFileName()
		{
			byte[] bytes = Encoding.UTF8.GetBytes("localsave");
			byte[] array = Crypto.Transform(bytes, TBCryptoAES.Mode.Encrypt);
			StringBuilder stringBuilder = new StringBuilder();
			byte[] array2 = array;
			foreach (byte b in array2)
			{
				// The x2 format writes each cipher byte as two lowercase hex digits (e.g. 0x0A
				// becomes 0a), so the name is twice as long as the cipher.
				stringBuilder.Append(b.ToString("x2"));
			}
			return stringBuilder.ToString();
		}

		public bool IsEmpty => string.IsNullOrEmpty(token_key);

		public bool IsTosOk(string tos_version)
		{
			// The check is exact string equality, so a null stored version matches only a null
			// argument.
			return tos_version == this.tos_version;
		}

		public bool IsPrivacyOk(string privacy_version)
		{
			return privacy_version == this.privacy_version;
		}

		public void SetTosOk(string tos_version)
		{
			this.tos_version = tos_version;
			Save();
		}

		public void SetPrivacyOk(string privacy_version)
		{
			this.privacy_version = privacy_version;
			Save();
		}

		public float GetVolumeBGM(bool isDirect = false)
		{
			// With isDirect true the stored volume is returned even when muted; e.g. bgm_volume
			// 0.8 with bgm_mute gives 0 normally and 0.8 direct.
			if (!isDirect && bgm_mute)
			{
				return 0f;
			}
			return bgm_volume;
		}

		public float GetVolumeSE(bool isDirect = false)
		{
			if (!isDirect && se_mute)
			{
				return 0f;
			}
			return se_volume;
		}

		public float GetVolumeVoice(bool isDirect = false)
		{
			if (!isDirect && voice_mute)
			{
				return 0f;
			}
			return voice_volume;
		}

		public void SetPushNotification(bool value, bool save = true)
		{
			push_notification = value;
			// bool.ToString sends the tag value as True or False; local notifications are then
			// switched to match.
			GrowthPush.GetInstance().SetTag("notification", push_notification.ToString());
			LocalNotification.SetEnable(value);
			if (save)
			{
				Save();
			}
		}

		/// <summary>
		/// Steps of tutorial_progress: below Gasha the draw section is not finished.
		/// </summary>
		public enum TutorialProgress : uint
		{
			Gasha = 400,
		}

		public bool IsTutorial()
		{
			// For example, progress 400 (Gasha) still counts as tutorial, while 10000 or more does
			// not.
			return tutorial_progress < 10000;
		}

		public void SetTutorialProgress(uint progress)
		{
			tutorial_progress = progress;
			Save();
		}

		public ListMode listMode
		{
			get
			{
				return _listMode;
			}
			// Each assignment writes the whole save file, even when the value is unchanged.
			set
			{
				_listMode = value;
				Save();
			}
		}
	}
}
