/*
 * Runs the title screen. Start wires the buttons and dialogs, then picks one of three paths from
 * two static flags: play the logos and initialize, initialize directly, or log in at once.
 * Initialize loads system messages, calls the init API, sets up the store, picks a local or web
 * asset bundle manifest, downloads the database if the resource version changed, and finally shows
 * the start button. Pressing start runs OnPlay through the policy consent dialogs and then Login,
 * which asks for a user name when no token is stored. Login works out which bundles and sound
 * groups are outdated, offers to download them, then logs in and loads the next scene.
 */
using Message;
using Sound;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using Caltenex.WebNetwork;
using Tiger.Common;
using brivovio;
using Tiger.Photon;
using Tiger;
using AssetBundles;
using DBaccessor;
using UnityEngine.UI;
using UniRx;

namespace Tiger.OutGame
{
	public class TitleControl : MonoBehaviour
	{
		/// <summary>
		/// Played one after another by ShowLogo; each can be cut short by a logo button press.
		/// </summary>
		public CompositeAnimator[] logoAnimator;
		public Image logoBackground;
		public TipsControl tipsControl;
		public TipsControl charaIntro;
		[Space]	
		public Text versionText;
		public Text userIdTtext;
		public Button startButton;
		public Button logoButton;
		public Button menuButton;
		public Button dataButton;
		public Button infoButton;
		public Button cacheButton;
		public Button supportButton;
		public Button faqButton;

		[Space]	
		public DialogControl errorDialog;
		public DialogControl menuDialog;
		public BookmarkControl bookmark;
		public DialogControl cacheDialog;
		public DialogControl cacheCleanDialog;
		public DialogControl webDialog;
		public DataLinkageReceiveControl dataLingageReceiveControl;
		public DialogControl registerDialog;
		public InputField registerInput;
		public Text registerText;
		public DialogControl userNameDialog;
		public Text userNameText;

		[Space]	
		public DialogControl userPolicyConfirmDialog;
		public Button userPolicyCheckButton;
		public Button privacyPolicyButton;
		public DialogControl userPolicyCheckDialog;
		public BookmarkControl userPolicyBookmark;

		[Space]	
		public DialogControl updatePolicyConfirmDialog;
		public ButtonAdapter updatePolicyCheckButton;
		/// <summary>
		/// Set by OnPlay before the update dialog opens; it tells OnUpdatePolicyCheck and
		/// OnUpdatePolicyConfirm whether the terms or the privacy version is being confirmed.
		/// </summary>
		private bool updatePolicyTos = false;
		/// <summary>
		/// Static, so it outlives scene reloads; when true, Start skips the logos and Initialize
		/// clears it again.
		/// </summary>
		public static bool logoSkip = false;

		[Space]	
		[SerializeField] Image _bg;
		/// <summary>
		/// File name under persistentDataPath. OnDownload writes the encrypted background bytes
		/// there and ShowLogo reads them back.
		/// </summary>
		string _title_bg = "5460e90efc37859d094f3c076398e59c";
		/// <summary>
		/// Bundle names found outdated by the confirm coroutines; OnDownload consumes the list, and
		/// each confirm pass replaces it with a new list.
		/// </summary>
		List <string> _assetList = new List <string> ();
		/// <summary>
		/// Sound groups whose bundle is outdated, added by DownloadSound and downloaded first in
		/// OnDownload.
		/// </summary>
		List <SOUNDGROUP> _soundGroup = new List <SOUNDGROUP> ();
		/// <summary>
		/// Set by the logo button. It ends the wait on the current animation and is reset before
		/// the next one.
		/// </summary>
		bool _logoPush = false;
		/// <summary>
		/// Static flag set outside this class; when true, Start goes straight to Login without
		/// initializing, and Login clears it.
		/// </summary>
		public static bool tutorialEnd = false;

		void Start ()
		{
			HeaderControl.ClearState ();
			// Registers OnBack as the current back handler; OnBack re-registers itself if the quit
			// prompt is cancelled.
			HeaderControl.PushState (OnBack);
			HeaderControl.StopMissionPopup ();

			// チュートリアルバックのキューをクリア
			FeatureTutorialControl.ClearQueue ();

			startButton.onClick.AddListener (OnPlay);
			logoButton.onClick.AddListener (OnLogoPush);
			menuButton.onClick.AddListener (menuDialog.Show);
			dataButton.onClick.AddListener (dataLingageReceiveControl.Open);
			infoButton.onClick.AddListener (OnInfo);
			cacheButton.onClick.AddListener (cacheDialog.Show);
			supportButton.onClick.AddListener (OnSupport);
			faqButton.onClick.AddListener (OnFaq);

			cacheDialog.OnNext (OnCacheClean);
			// Closing the cache-cleaned dialog triggers the header back action, which reaches
			// OnBack through the state pushed above.
			cacheCleanDialog.onClose.AddListener ((DialogControl _) =>
			{
				HeaderControl.OnBack ();
			});

			registerDialog.OnNext (OnRegister);
			registerInput.onValidateInput += ValidateInputText.Validation;

			userNameDialog.onClose.AddListener (OnUserName);

			userPolicyCheckButton.onClick.AddListener (OnTerms);
			privacyPolicyButton.onClick.AddListener (OnPrivacyPolicy);
			userPolicyConfirmDialog.OnNext (OnUserPolicyConfirm);

			updatePolicyCheckButton.onClick.AddListener (OnUpdatePolicyCheck);
			updatePolicyConfirmDialog.OnNext (OnUpdatePolicyConfirm);

			charaIntro.progress.Value = 0;
			tipsControl.progress.Value = 0;

			PlayerStatus.current.isNewsUpdated = true;

			SoundManager.StopBGM ();
			// The start button stays hidden and blocked until Initialize finishes; Initialize
			// re-shows it and clears the block.
			startButton.gameObject.SetActive (false);
			logoButton.gameObject.SetActive (false);
			GameControl.SetBlockObject (startButton.gameObject);

			versionText.text = string.Format ("Ver.{0}", Application.version);
			userIdTtext.text = string.Empty;

			LocalSaveData.Load ();
			// Shows the stored ID right away if a save exists; Initialize repeats this after
			// reloading the save.
			if (!Data.Instance.local_save.IsEmpty) {
				var save = Data.Instance.local_save;
				PlayerStatus.current.playerIdValue = save.user_profile_id;
				userIdTtext.text = "ID:" + PlayerStatus.current.playerId.Value;
			}

			// Created only once and kept across scene loads, so returning to the title does not
			// create a second manager.
			if (PhotonManager.Instance == null) {
				var photon = new GameObject ("PhotonManager");
				photon.AddComponent<PhotonManager>();
				DontDestroyOnLoad (photon);
			}

			if (tutorialEnd) {
				StartCoroutine(Login());
			}
			else if (logoSkip) {
				StartCoroutine(Initialize());
			}
			else {
				StartCoroutine(ShowLogo());
			}
		}

		/// <summary>
		/// Refreshes the ID label from PlayerStatus; public so other code can call it after the ID
		/// changes.
		/// </summary>
		public void UpdateId()
		{
			userIdTtext.text = "ID:" + PlayerStatus.current.playerId.Value;
		}

		/// <summary>
		/// Decrypts the cached background if present, plays each logo animation in turn, then hands
		/// over to Initialize.
		/// </summary>
		IEnumerator ShowLogo ()
		{
			logoBackground.gameObject.SetActive (true);
			GameControl.SetBlockObject (logoBackground.gameObject);

			string path = Path.Combine (Application.persistentDataPath, _title_bg);
			if (File.Exists (path)) {
				byte[] data = File.ReadAllBytes (path);
				byte[] src = AssetBundleManager.Decrypt.Transform (data, TBCryptoAES.Mode.Decrypt);
				const int HEADER = 16;
				// Reads two 4-byte big-endian integers at offsets 16 and 20 of the decrypted data
				// as width and height. For bytes 00 00 02 D0 the loop gives
				// ((0*256+0)*256+2)*256+208 = 720.
				int wSize = 0; { int index = HEADER;
					for (int i = 0; i < 4; i ++) {
						wSize = wSize * 256 + src [index ++];
					}
				}
				int hSize = 0; { int index = HEADER + 4;
					for (int i = 0; i < 4; i ++) {
						hSize = hSize * 256 + src [index ++];
					}
				}
				var texture = new Texture2D (wSize, hSize);
				// LoadImage decodes the whole decrypted buffer, so the texture ends up with the
				// decoded image's size.
				texture.LoadImage (src);
				texture.Apply (true, true);
				var sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
				_bg.sprite = sprite;
			}

			_logoPush = false;
			logoButton.gameObject.SetActive (true);

			foreach (var anim in logoAnimator) {
				Debug.Log ("ShowLogo: " + anim);
				anim.gameObject.SetActive (true);
				// Waits until the animation stops or the logo button is pressed; a press skips
				// only the current animation.
				yield return new WaitWhile (() =>
				{
					return (anim.IsPlaying()) && !(_logoPush);
				});

				anim.gameObject.SetActive (false);
				// After the first animation ends, the button is made non-interactable, so later
				// animations play out in full; the flag is still reset for the next wait.
				logoButton.interactable = false;
				_logoPush = false;
			}

			logoBackground.gameObject.SetActive (false);
			logoButton.gameObject.SetActive (false);

			StartCoroutine (Initialize ());
		}

		void OnLogoPush ()
		{
			_logoPush = true;
		}

		void OnTerms ()
		{
			Debug.Log ("OnTerms");
			// Opens the shared policy bookmark dialog on bookmark 3. OnPrivacyPolicy uses the same
			// dialog with bookmark 4.
			userPolicyBookmark.SetBookmark (new Bookmark[] {
				BookmarkManager.GetBookmark (3)
			});
			userPolicyCheckDialog.Show ();
		}

		void OnPrivacyPolicy ()
		{
			Debug.Log ("OnPrivacyPolicy");
			userPolicyBookmark.SetBookmark (new Bookmark[] {
				BookmarkManager.GetBookmark (4)
			});
			userPolicyCheckDialog.Show ();
		}

		/// <summary>
		/// First-time consent: marks the policy accepted and records the current terms and privacy
		/// versions, so OnPlay then passes all three checks and starts Login.
		/// </summary>
		void OnUserPolicyConfirm ()
		{
			Data.Instance.local_save.user_policy_ok = true;
			Data.Instance.local_save.SetTosOk (Data.Instance.network_data.tos_version);
			Data.Instance.local_save.SetPrivacyOk (Data.Instance.network_data.privacy_version);
			OnPlay ();
		}

		void OnUpdatePolicyCheck ()
		{
			if (updatePolicyTos) {
				OnTerms ();
			}
			else {
				OnPrivacyPolicy ();
			}
		}

		/// <summary>
		/// Records only the version that was out of date, then re-runs OnPlay, so if both changed
		/// the other dialog comes up next.
		/// </summary>
		void OnUpdatePolicyConfirm ()
		{
			if (updatePolicyTos) {
				Data.Instance.local_save.SetTosOk (Data.Instance.network_data.tos_version);
			}
			else {
				Data.Instance.local_save.SetPrivacyOk (Data.Instance.network_data.privacy_version);
			}
			OnPlay ();
		}

		/// <summary>
		/// Must finish before the start button appears. Messages, server init, store, manifest,
		/// database and sound volumes are set up here in this order.
		/// </summary>
		IEnumerator Initialize ()
		{
			Debug.Log ("Initialize");
			// Cleared so the next Start without a set flag plays the logos again.
			logoSkip = false;

			HeaderControl.SetBG (_bg.sprite);

			MessageManager.Instance.UnloadAll ();
			yield return MessageManager.Instance.LoadGroup (MESSAGEGROUP.Defs.SystemMessage);

			string[] product_id_list = null;
			// The callback keeps the product list for the store; the second ApiInit below passes
			// no callback, so this list from the base URL is the one used.
			yield return ApiControl.ApiInit (NetworkData.base_url, (ApiAppInit res) =>
			{
				product_id_list = res.response.replace.product_id_list;
				GrowthPush.GetInstance ().SetTag ("server", res.response.replace.url);
			});

			// サーバ切り替文字列が登録されていたら再セットして通信しなおす
			if (Data.Instance.network_data.url != NetworkData.base_url) {
				yield return ApiControl.ApiInit (Data.Instance.network_data.url, null);
			}

			yield return StoreManager.Instance.Initialize (product_id_list);

			Debug.LogFormat ("init: {0}, {1}, {2}, tos={3}",
				Data.Instance.network_data.app_version,
				Data.Instance.network_data.url,
				Data.Instance.network_data.res_url,
				Data.Instance.network_data.tos_version);
			Debug.LogFormat ("genuine: {0}, {1}", Application.genuine, Application.genuineCheckAvailable);

			GameControl.LoadingNow = true;
			// アセットバンドルのダウンロード先URLとアセットインデックスのご指定
			AssetBundleManager.SetSourceAssetBundleURL (Data.Instance.network_data.res_url, Data.Instance.network_data.res_version);

			// アセットバンドル系のマニフェストを読み込み
			// バージョン違いがあればダウンロード先のマニフェストを、なければローカルのマニフェスト
			var manifestType = AssetBundleManager.ManifestType.Local;

			// A web manifest is used only when the saved resource version differs from the
			// server's. For example, saved 120 against server 121 selects Web.
			if (LocalSaveData.Instance.res_version != Data.Instance.network_data.res_version) {
				manifestType = AssetBundleManager.ManifestType.Web;
			}

			AssetBundleManager.LoadManifestOperation init = AssetBundleManager.Initialize (manifestType);
			yield return init;
			//  DataBase完了まで待つ
			yield return new WaitUntil (()
			=> DB.IsReady
			);

			// Reloads the save before comparing versions again; a missing database download also
			// forces DownloadAll.
			LocalSaveData.Load ();
			// アセットバンドル系マニフェストが更新されていたらDB系をダウンロード
			if (LocalSaveData.Instance.res_version != Data.Instance.network_data.res_version || !DB.Instance.IsDownloaded ()) {
				yield return DB.Instance.DownloadAll ();
				// The new resource version is stored only after DownloadAll completes, so an
				// interrupted download repeats on the next launch.
				LocalSaveData.Instance.res_version = Data.Instance.network_data.res_version;
				LocalSaveData.Save ();
			}

			// DataBaseの読み込みを待つ
			yield return DB.Instance.Load (2);
			// ダウンロード済みのAssetがあれば更新
			yield return SoundManager.ChangeDownloadAssets ();
			GameControl.LoadingNow = false;

			if (!LocalSaveData.Instance.IsEmpty) {
				Debug.LogWarningFormat ("LocalSaveData: " + LocalSaveData.Instance.user_profile_id);
				PlayerStatus.current.playerIdValue = LocalSaveData.Instance.user_profile_id;
				userIdTtext.text = "ID:" + PlayerStatus.current.playerId.Value;
			}

			SoundManager.SetVolumeBGM (LocalSaveData.Instance.GetVolumeBGM (false));
			SoundManager.SetVolumeSE (LocalSaveData.Instance.GetVolumeSE (false));
			SoundManager.SetVolumeVoice (LocalSaveData.Instance.GetVolumeVoice (false));

			yield return SystemIdentifer.GetIdentifer ();
			SoundManager.PlayBGM (14);
			startButton.gameObject.SetActive (true);
			// Releases the block set on the start button in Start.
			GameControl.SetBlockObject (null);
		}

		/// <summary>
		/// Rejects a name that is empty after trimming with an alert. Otherwise it stores the name
		/// and asks for confirmation in userNameDialog.
		/// </summary>
		void OnRegister ()
		{
			Debug.Log ("OnRegister: " + registerInput.text);
			string name = registerInput.text.Trim();
			if (string.IsNullOrEmpty(name)) {
				HeaderControl.ShowAlertDialog (
					MessageManager.Instance.GetMessage (12493),
					MessageManager.Instance.GetMessage (16766),
					"OK");
				return;
			}
			PlayerStatus.current.playerName.Value = name;
			userNameText.text = name;
			userNameDialog.Show ();
		}

		/// <summary>
		/// Yes creates the user; any other result reopens the name entry dialog.
		/// </summary>
		void OnUserName (DialogControl dlg)
		{
			switch (dlg.result) {
			case DialogControl.DialogResult.Yes:
				StartCoroutine (Register (PlayerStatus.current.playerName.Value));
				break;
			default:
				registerDialog.Show ();
				break;
			}
		}

		/// <summary>
		/// Does nothing while registerDialog is blocked. Otherwise it creates the user and, on
		/// completion, re-runs OnPlay to continue into the policy checks and Login.
		/// </summary>
		IEnumerator Register (string userName)
		{
			Console.WriteLine ("Register");
			if (GameControl.IsBlocked (registerDialog.gameObject)) {
				yield break;
			}

			Console.WriteLine ("ApiControl.UserCreate");
			yield return ApiControl.UserCreate (userName, (ApiUserCreate res) =>
			{
				Console.WriteLine ("ApiUserCreate onComplete");
				GameControl.SetBlockObject (null);
				OnPlay ();
			});
		}

		/// <summary>
		/// Checks run in order: first-time acceptance, terms version, then privacy version. Only
		/// when all pass does Login start; each dialog's confirm handler comes back here.
		/// </summary>
		void OnPlay ()
		{
			Debug.Log ("OnStart: " + Data.Instance.local_save.tos_version + " : " + Data.Instance.local_save.privacy_version);
			if (!Data.Instance.local_save.user_policy_ok) {
				// 規約を受けて同意しない状態
				SoundManager.PlaySE (DBaccessor.SOUNDSE.Defs.OK);
				userPolicyConfirmDialog.Show ();
			}
			else if (!Data.Instance.local_save.IsTosOk (Data.Instance.network_data.tos_version)) {
				// 新しい利用規約に同意していない
				SoundManager.PlaySE (DBaccessor.SOUNDSE.Defs.OK);
				updatePolicyTos = true;
				updatePolicyCheckButton.text = MessageManager.Instance.GetMessage (12489);
				updatePolicyConfirmDialog.titleText.text = MessageManager.Instance.GetMessage (12487);
				updatePolicyConfirmDialog.messageText.text = MessageManager.Instance.GetMessage (12488);
				updatePolicyConfirmDialog.Show ();
			}
			else if (!Data.Instance.local_save.IsPrivacyOk (Data.Instance.network_data.privacy_version)) {
				// 新しいプライバシーポリシーに同意していない
				SoundManager.PlaySE (DBaccessor.SOUNDSE.Defs.OK);
				updatePolicyTos = false;
				updatePolicyCheckButton.text = MessageManager.Instance.GetMessage (12492);
				updatePolicyConfirmDialog.titleText.text = MessageManager.Instance.GetMessage (12490);
				updatePolicyConfirmDialog.messageText.text = MessageManager.Instance.GetMessage (12491);
				updatePolicyConfirmDialog.Show ();
			}
			else {
				StartCoroutine (Login ());
			}
		}

		/// <summary>
		/// With no stored token the player must register first, and registration loops back here
		/// through OnPlay.
		/// </summary>
		IEnumerator Login ()
		{
			if (string.IsNullOrEmpty(Data.Instance.local_save.token_key)) {
				registerDialog.Show ();
				yield break;
			}
			startButton.interactable = false;

			if (!tutorialEnd) {
				// The sound is skipped when arriving from the tutorial end path.
				SoundManager.PlaySE (DBaccessor.SOUNDSE.Defs.SE_1001);
			}
			tutorialEnd = false;

			yield return ApiControl.Prelogin();
			// Messages
			yield return MessageManager.Instance.LoadGroup (MESSAGEGROUP.Defs.Tips);
			yield return MessageManager.Instance.LoadGroup (MESSAGEGROUP.Defs.OutGameText);

			// TOPの画像だけメモリ残しておく
			AssetBundleManager.UnloadAll ();
			ImageCache.Clear ();
			yield return null;

			// キャラクターイメージをアンロード
			Tiger.Common.Effect.CacheClear();

			GC.Collect ();
			Resources.UnloadUnusedAssets ();
			yield return null;

			// During the tutorial only the tutorial resource set is checked; the full set follows
			// once the tutorial ends.
			if (LocalSaveData.Instance.IsTutorial()) {
				// チュートリアル中
				yield return DowonloadConfirmTutorial ();
			}
			else {
				yield return DowonloadConfirm ();
			}
		}

		/// <summary>
		/// チュートリアルのダウンロード
		/// </summary>
		IEnumerator DowonloadConfirmTutorial ()
		{
			// Downloads a fresh bundle index and compares each listed bundle against it; outdated
			// ones add their size and name for OnDownload.
			GameControl.LoadingNow = true;
			yield return AssetBundleIndex.Download (Application.persistentDataPath, "assetbundle.index");
			var bundleIndex = AssetBundleIndex.LoadFromFile(Application.persistentDataPath, "assetbundle.index");
			GameControl.LoadingNow = false;

			// assetのダウンロード
			_assetList = new List <string> ();
			long size = 0;
			var download = DB.Instance.ResourceDownloadTutorial;
			int ret = (int)download.GetSize ();
			for (int i = 0; i < ret; ++i) {
				string assetbundle = download.get_bundleName (i);
				if (AssetBundleManager.IsLatest (assetbundle, bundleIndex) == false) {
					size += bundleIndex.GetSize (assetbundle);
					_assetList.Add (assetbundle);
				}
			}

			// 音声のダウンロード
			_soundGroup = new List <SOUNDGROUP> ();
			// Only these four groups are considered, and the overload skips any whose option is
			// not 1.
			size += DownloadSound (2010u, bundleIndex);
			size += DownloadSound (2020u, bundleIndex);
			size += DownloadSound (2030u, bundleIndex);
			size += DownloadSound (1000u, bundleIndex);
			// With nothing to download the confirm dialog is skipped. The tutorial state picks
			// which end coroutine runs.
			if (_assetList.Count == 0 && _soundGroup.Count == 0) {
				if (LocalSaveData.Instance.IsTutorial()) {
					StartCoroutine(OnDownloadEndTutorial());
				}
				else {
					StartCoroutine (OnDownloadEnd ());
				}
				yield break;
			}

			// Converts bytes to megabytes for display; 5,242,880 bytes becomes 5.00.
			float size_f = (float)size / (1024 * 1024);
			ShowDownloadConfirm(size_f);
		}

		IEnumerator DowonloadConfirm ()
		{
			GameControl.LoadingNow = true;
			yield return AssetBundleIndex.Download (Application.persistentDataPath, "assetbundle.index");
			var bundleIndex = AssetBundleIndex.LoadFromFile(Application.persistentDataPath, "assetbundle.index");
			GameControl.LoadingNow = false;

			// assetのダウンロード
			_assetList = new List <string> ();
			long size = 0;
			var download = DB.Instance.ResourceDownload;
			int ret = (int)download.GetSize ();
			for (int i = 0; i < ret; ++i) {
				string assetbundle = download.get_bundleName (i);
				if (AssetBundleManager.IsLatest (assetbundle, bundleIndex) == false) {
					size += bundleIndex.GetSize (assetbundle);
					_assetList.Add (assetbundle);
				}
			}

			// 音声のダウンロード
			_soundGroup = new List <SOUNDGROUP> ();
			// Unlike the tutorial path, every sound group with option 1 is checked.
			uint sound = DB.Instance.SoundGroup.GetSize ();
			for (int i = 0; i < sound; ++i) {
				SOUNDGROUP data = DB.Instance.SoundGroup.GetData (i);
				if (data.option != 1) {
					// トップで鳴らさないものはダウンロード対象外
					continue;
				}
				size += DownloadSound(data, bundleIndex);
			}
			if (_assetList.Count == 0 && _soundGroup.Count == 0) {
				StartCoroutine (OnDownloadEnd ());
				yield break;
			}

			float size_f = (float)size / (1024 * 1024);
			ShowDownloadConfirm(size_f);
		}

		void ShowDownloadConfirm(float size)
		{
			GameControl.SetBlockObject (null);
			string text = MessageManager.Instance.GetMessage (19904, size.ToString ("0.00"));
			string title = MessageManager.Instance.GetMessage (19903);
			// OK starts the download. Cancel makes the start button usable again so the player can
			// retry later.
			HeaderControl.ShowConfirmDialog (text, title, "OK", "キャンセル", () =>
			{
				StartCoroutine (OnDownload ());
			}, () =>
			{
				startButton.interactable = true;
				startButton.gameObject.SetActive (true);
				GameControl.SetBlockObject (null);					
			}, true);
		}		

		/// <summary>
		/// Looks up the group by ID and returns its download size, or 0 when its option is not 1 or
		/// its bundle is current.
		/// </summary>
		long DownloadSound(uint group_id, AssetBundleIndex bundleIndex)
		{
			SOUNDGROUP data = DB.Instance.SoundGroup [group_id];
			if (data.option != 1) {
				return 0;
			}
			return DownloadSound (data, bundleIndex);
		}
		
		/// <summary>
		/// Adds the group to _soundGroup only when its bundle is outdated, returning that bundle's
		/// size from the index.
		/// </summary>
		long DownloadSound(SOUNDGROUP group, AssetBundleIndex bundleIndex)
		{
			string assetbundle = group.assetBundleName;
			if (AssetBundleManager.IsLatest (assetbundle, bundleIndex) == false) {
				_soundGroup.Add (group);
				return bundleIndex.GetSize (assetbundle);
			}
			return 0;
		}

		/// <summary>
		/// Downloads sounds, then asset bundles, then refreshes the cached title background,
		/// updating one progress bar across all items before moving on.
		/// </summary>
		IEnumerator OnDownload ()
		{
			// Keeps the screen awake for the length of the download; restored to the system
			// setting at the end.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			SoundManager.PlayBGM (1);

			// ロードバーをダウンロード用に交換
			tipsControl = charaIntro;
			tipsControl.progress.Value = 0;
			tipsControl.gameObject.SetActive (true);

			int sound = _soundGroup.Count;
			int asset = _assetList.Count;
			int max = sound + asset;
			int gcThreshold = 0;

			// sound
			for (int i = 0; i < sound; ++i) {
				SOUNDGROUP group = _soundGroup [i];
				if (!SoundManager.IsDownloaded ((int)group.uid)) {
					yield return SoundManager.DownloadSingle ((int)group.uid);
				}
				while (AssetBundleManager.IsRetry) {
					yield return null;
				}
				// Progress uses the item's index before it is counted, so the first sound reports
				// 0.
				tipsControl.progress.Value = (float)(i) / max;

				++gcThreshold;
				// The counter passes 10 on every eleventh sound group; that group's bundle is then
				// unloaded and a frame yielded.
				if (gcThreshold > 10) {
					AssetBundleManager.UnloadAssetBundle (group.assetBundleName);
					gcThreshold = 0;
					yield return null;
				}
			}

			// assetbundle
			for (int i = 0; i < asset; ++i) {
				string encrypt = _assetList [i];
				tipsControl.progress.Value = (float)(sound + i) / max;

				// ダウンロードした暗号化アセットを読み込んで展開してキャッシュ化
				AssetBundleManager.LoadAssetBundle (encrypt, AssetBundleManager.ManifestType.NONE, true);

				// ダウンロードが終わるまで待って loading.
				int temp = AssetBundleManager.LoadOperationCount;
				while (AssetBundleManager.LoadOperationCount > 0 || AssetBundleManager.IsRetry) {
					int count = AssetBundleManager.LoadOperationCount;
					float n = (temp - count) + AssetBundleManager.Progress;
					float fill = Mathf.Clamp01 (n / temp);
					tipsControl.progress.Value = (sound + i + fill) / max;
					yield return null;
				}
				++gcThreshold;

				// キャッシュ化したAssetBundleは破棄してSetupで新規読み直ししてもらう＆メモリに展開しない。画像なら転送が2回になるがメモリ優先
				AssetBundleManager.UnloadAssetBundle (encrypt);
				if (gcThreshold > 10) {
					gcThreshold = 0;
					yield return null;
				}
			}

			// 背景TOP
			{
				string path = Path.Combine (Application.persistentDataPath, _title_bg);

				string assetBundleName = DB.Instance.ResourceFiles.get_assetBundleName (132660);
				string assetName = DB.Instance.ResourceFiles.get_fileName (132660);
				// If the database has no bundle or file for resource 132660, the cached background
				// file is deleted, so ShowLogo falls back to its default image.
				if (assetBundleName.IsNullOrEmpty () || assetName.IsNullOrEmpty ()) {
					FileInfo di = new FileInfo (path);
					di.Delete ();
				}
				else {
					LoadAssetOperation op = AssetBundleManager.LoadAssetAsync (132660, typeof(TextAsset));
					yield return op;

					TextAsset assetBG = op.GetAsset <TextAsset> ();
					// Stores the asset's raw bytes, still encrypted; ShowLogo decrypts them on the
					// next launch.
					FileStream file = new FileStream (path, FileMode.Create, FileAccess.Write);
					file.Write (assetBG.bytes, 0, assetBG.bytes.Length);
					file.Close ();
				}
			}

			tipsControl.progress.Value = 1;
			GC.Collect ();
			Resources.UnloadUnusedAssets ();
			AssetBundleManager.UnloadAll ();
			Screen.sleepTimeout = SleepTimeout.SystemSetting;

			// IsTutorial picks between the tutorial end and the normal end.
			if (LocalSaveData.Instance.IsTutorial()) {
				StartCoroutine(OnDownloadEndTutorial());
			}
			else {
				StartCoroutine (OnDownloadEnd ());
			}
		}

		/// <summary>
		/// Turns back navigation off while the tutorial runs and polls each frame until it ends. It
		/// then runs the full download check, which ends in OnDownloadEnd.
		/// </summary>
		IEnumerator OnDownloadEndTutorial ()
		{
			HeaderControl.SetEnableOnBack (false);
			StartCoroutine (TutorialStateControl.StartTutorial ());
			while (LocalSaveData.Instance.IsTutorial()) {
				yield return null;
			}
			HeaderControl.SetEnableOnBack (true);
			yield return DowonloadConfirm ();
		}

		/// <summary>
		/// Logs in and fetches user info with back navigation disabled, saves the current app
		/// version, then loads LoginBonus if a bonus is pending or Home otherwise.
		/// </summary>
		IEnumerator OnDownloadEnd ()
		{
			SoundManager.PlayBGM (1);
			HeaderControl.SetEnableOnBack (false);
			yield return ApiControl.Login(null);
			yield return ApiControl.UserInfo(null);

			Debug.LogWarningFormat ("UserName: {0}", PlayerStatus.current.playerName);
			Data.Instance.local_save.app_version = Application.version;
			LocalSaveData.Save ();
			HeaderControl.SetEnableOnBack (true);

			// ログインボーナスあり
			if (PlayerStatus.current.currentBonus != null) {
				GameControl.GotoScene ("LoginBonus", false, false, false);
			}
			else {
				GameControl.GotoScene ("Home", true, false, false);
			}
		}

		/// <summary>
		/// Clears both Unity's cache and the bundle manager's cache, then shows the result dialog;
		/// closing it runs the header back action.
		/// </summary>
		void OnCacheClean ()
		{
			Caching.ClearCache ();
			AssetBundleManager.CleanCache ();
			cacheCleanDialog.titleText.text = MessageManager.Instance.GetMessage (18563);
			cacheCleanDialog.messageText.text = MessageManager.Instance.GetMessage (18564);
			cacheCleanDialog.Show ();
		}

		void OnSupport ()
		{				
			Debug.Log ("OnSupport");
			string title = MessageManager.Instance.GetMessage (10070);
			string message = MessageManager.Instance.GetMessage (10071);

			string support_url_button = MessageManager.Instance.GetMessage (10072);
			// The support button text comes from a message. Confirming opens bookmark 1 only if it
			// exists.
			webDialog.ShowConfirmDialog (title, message, support_url_button, "キャンセル", () =>
			{
				Bookmark bookmark = BookmarkManager.GetBookmark (1);
				if (bookmark != null)
					bookmark.OpenURL ();
			});
		}

		void OnFaq ()
		{
			Debug.Log ("OnFaq");
			webDialog.ShowConfirmDialog (MessageManager.Instance.GetMessage (12495), null, "OK", "キャンセル", () =>
			{
				Bookmark bookmark = BookmarkManager.GetBookmark (2);
				if (bookmark != null)
					bookmark.OpenURL ();
			});
		}

		void OnInfo ()
		{
			// Shows the info dialog with bookmark 10 as its only entry.
			bookmark.SetBookmark (new Bookmark[] {
				BookmarkManager.GetBookmark (10)
			});
			bookmark.ShowDialog ();
		}

		/// <summary>
		/// Asks whether to quit the app. Confirming calls Application.Quit; cancelling pushes
		/// OnBack again so the next back press shows the same prompt.
		/// </summary>
		void OnBack()
		{
			GameControl.SetBlockObject (null);
			HeaderControl.ShowConfirmDialog( MessageManager.Instance.GetMessage(18782), MessageManager.Instance.GetMessage(18781), MessageManager.Instance.GetMessage(18783), "キャンセル",
				() =>
				{
					Application.Quit();
				},
				
				() =>
				{ 
					HeaderControl.PushState(OnBack);
				});
		}
	}
}
