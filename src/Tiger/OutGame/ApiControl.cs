/*
 * Wraps each game server request in a Unity coroutine and sends every response through one shared
 * success or failure path. Each public method builds a request object, often with device,
 * advertising, country and store currency values, and hands it to ApiFilter2. ApiFilter2 sends the
 * request, toggles GameControl.LoadingNow around the wait, and runs a callback that calls
 * ApiHandle. ApiHandle compares the response's Result with the accepted codes, then either calls
 * onComplete or reports the failure through OnError, the onError event and any per-call onError.
 * When a response carries a nonzero ControlCode the coroutine waits until IsRetry is set, which
 * OnPostError does for control code 5, and then sends the same request object again.
 */
using UnityEngine;
using System.Collections;
using Caltenex.WebNetwork;
using System.Collections.Generic;
using System.Linq;
using Tiger.Common;

namespace Tiger.OutGame
{
	/// <summary>
	/// Holds the scene-level error event and the resume hook. Every request method is static, but
	/// the failure path reaches the instance through current, so an ApiControl must have run Start
	/// before any response misses its accepted codes.
	/// </summary>
	public class ApiControl : MonoBehaviour
	{
		/// <summary>
		/// Assigned in Start, so with several instances the last one to start wins. ApiHandle
		/// dereferences it on every failed response, so it must not be null by then.
		/// </summary>
		public static ApiControl current;
		/// <summary>
		/// A concrete, serializable subclass of the generic UnityEvent lets Unity store listeners
		/// that take an ApiCore and wire them in the Inspector.
		/// </summary>
		[System.Serializable]
		public class ApiErrorEvent : UnityEngine.Events.UnityEvent<ApiCore> { }

		/// <summary>
		/// Raised for every response whose Result is outside the accepted codes. It fires after the
		/// assertion log in OnError and before any per-call onError delegate.
		/// </summary>
		public ApiErrorEvent onError = new ApiErrorEvent();

		void Start()
		{
			// Publishes this instance for the static failure path in ApiHandle.
			ApiControl.current = this;
		}

		/// <summary>
		/// Dispatches one response. Because Result is matched against okCode with Any, an empty
		/// okCode array accepts nothing and sends every response down the failure path. Example:
		/// MultiRoomJoin passes 0 and 1, so Result 1 calls onComplete, while Result 9002 is
		/// reported and then handed to onError. Either delegate may be null. ApiFilter2 runs this
		/// on each attempt, so a retried request can reach onComplete or onError more than once.
		/// </summary>
		private static void ApiHandle<T>(T res, System.Action<T> onComplete, System.Action<T> onError, params int[] okCode)
			where T : ApiCore
		{
			int result = res.Result;
			if (okCode.Any(a =>
				a == result )) {
				if (onComplete != null) {
					onComplete(res);
				}
			} else {
				// Shared reporting runs first, so scene-level listeners see the failure before the
				// caller's own handler does.
				ApiControl.current.OnError(res);
				if (onError != null) {
					onError(res);
				}
			}
		}

		/// <summary>
		/// Overload for callers with no per-call error handler. Failures still reach OnError and
		/// the onError event.
		/// </summary>
		private static void ApiHandle<T>(T res, System.Action<T> onComplete, params int[] okCode)
			where T : ApiCore
		{
			// Passes null for the error delegate; ApiHandle checks for null before calling it.
			ApiControl.ApiHandle<T>(res, onComplete, null, okCode);
		}

		/// <summary>
		/// Debug.AssertFormat with a false condition logs an assertion every time it runs, with the
		/// response and NetworkData.base_url in the message. Unity strips assertion calls from
		/// builds without assertions enabled, and there only the event is raised.
		/// </summary>
		private void OnError(ApiCore res)
		{
			Debug.AssertFormat(false, gameObject, "OnError: {0}, {1}", res, Tiger.Common.NetworkData.base_url);
			onError.Invoke(res);
		}

		/// <summary>
		/// Runs one request and sends it again for as long as IsRetry ends up true. On each pass it
		/// clears IsRetry, sets LoadingNow, waits on ConnectingCore, clears LoadingNow and then
		/// passes the response to callback. Control code 0 ends the loop after one pass. Example:
		/// for code 5 the user chooses OK in OnErrorDialog, OnPostError sets IsRetry, the inner
		/// wait ends, the do-while condition holds and the same api object is sent again.
		/// </summary>
		private static IEnumerator ApiFilter2<T>(T api, System.Action<T> callback)
			where T : ApiCore
		{
			do {
				// Cleared before each send, so only a retry requested after this response can
				// cause another pass.
				api.IsRetry = false;
				// Set only around the network wait and cleared before the callback, so a handler
				// that starts another request does so with the flag false.
				GameControl.LoadingNow = true;
				yield return api.ConnectingCore();
				GameControl.LoadingNow = false;
				if (callback != null) {
					callback(api);
				}
				// A nonzero control code holds the coroutine here, so any caller yielding on it
				// does not continue yet. Among the shown code, only code 5 through OnPostError
				// ever sets IsRetry; with codes 1 to 4 the coroutine stays in this loop.
				if (api.ControlCode != 0) {
					Debug.LogWarning("中断します");
					while (!api.IsRetry) {
						yield return api;
					}
				}
			} while (api.IsRetry);
			// One last yield of the api object after the retry loop finishes.
			yield return api;
		}

		/// <summary>
		///     エラー処理をダイアログで表示する
		/// </summary>
		public static void OnErrorDialog(ApiCore res, DialogControl dlg)
		{
			// A null dialog returns before any title lookup, dialog or OnPostError, so none of the
			// control-code actions happen for this response.
			if (dlg == null) {
				return;
			}

			GameControl.SetBlockObject(null);

			// The title comes from the message table, chosen by result code. Codes 9002, 9006 and
			// 9007 each have their own message, and every other result uses the general one.
			string title = string.Empty;
			switch (res.Result) {
				case 9002:
					title = Message.MessageManager.Instance.GetMessage(18918);
					break;
				case 9006:
					title = Message.MessageManager.Instance.GetMessage(15396);
					break;
				case 9007:
					title = Message.MessageManager.Instance.GetMessage(18919);
					break;
				default:
					title = Message.MessageManager.Instance.GetMessage(15035);
					break;
			}
			// Control code 5 is the only case that offers a choice. OK runs OnPostError, which
			// sets IsRetry so the waiting ApiFilter2 loop sends the request again; the cancel
			// callback loads the Title scene.
			if (res.ControlCode == 5) {
				dlg.ShowConfirmDialog(res.ErrorMessage, title, "OK", "キャンセル", () => {
					ApiControl.OnPostError(res);
				}, () => {
					GameControl.GotoScene("Title");
				}, () => {
					// The third callback checks dlg.result and loads Title when it reads Cancel.
					if (dlg.result == DialogControl.DialogResult.Cancel) {
						GameControl.GotoScene("Title");
					}
				});
			} else if (res.ControlCode == 4) {
				// Control code 4 gets a single button labelled for home, and OnPostError then
				// loads the Home scene.
				dlg.ShowAlertDialog(res.ErrorMessage, title, "ホームへ", () => {
					ApiControl.OnPostError(res);
				});
			} else {
				// Every other control code gets a single OK button. Of those codes, OnPostError
				// acts only on 1, 2 and 3 and does nothing for 0 or any unlisted value.
				dlg.ShowAlertDialog(res.ErrorMessage, title, "OK", () => {
					ApiControl.OnPostError(res);
				});
			}
		}

		/// <summary>
		/// Carries out what the response's control code asks for once the dialog is acknowledged.
		/// Codes 1 and 3 load Title, 2 opens the first entry of OptionMessages as a URL, 4 loads
		/// Home with the second argument true, 5 sets IsRetry, and any other code does nothing.
		/// </summary>
		public static void OnPostError(ApiCore res)
		{
			switch (res.ControlCode) {
				case 1:
				case 3:
					GameControl.GotoScene("Title");
					break;
				case 2:
					// Only the first option message is used as the link; any further entries are
					// ignored.
					string url = res.OptionMessages.FirstOrDefault();
					Application.OpenURL(url);
					break;
				case 4:
					GameControl.GotoScene("Home", true);
					break;
				case 5:
					// This is the only place in the file that sets IsRetry, and so the only way
					// the wait loop in ApiFilter2 resumes and resends.
					res.IsRetry = true;
					break;
			}
		}

		/// <summary>
		/// On resume it resyncs the server clock offset, but only once an offset exists, so
		/// resuming before the first sync sends nothing. An offset that happened to compute to
		/// exactly 0 counts as never synced.
		/// </summary>
		void OnApplicationPause(bool pause)
		{
			// pause is false when the app returns to the foreground; the pause itself sends
			// nothing.
			if (pause == false && Caltenex.WebNetwork.Utility.ServerUnixTimeOffset != 0) {
				StartCoroutine(UserRegistertime());
			}
		}

		/// <summary>
		/// Like most methods here, this is not an iterator. Its setup runs at call time, and the
		/// returned ApiFilter2 enumerator only does the network work once a coroutine drives it.
		/// url defaults to null and is passed unchanged to the ApiAppInit constructor.
		/// </summary>
		public static IEnumerator ApiInit(string url = null, System.Action<ApiAppInit> onComplete = null)
		{
			// The running build's version is written into the shared network data before the
			// request object is created.
			Tiger.Common.Data.Instance.network_data.app_version = Application.version;
			var api = new ApiAppInit(url);
			return ApiControl.ApiFilter2(api, (ApiAppInit res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// Measures how far the server clock is from the local one. Example: if the response
		/// reports server_time 5,100 while local Unix time is 5,000, the offset becomes 100; a
		/// server clock behind the device gives a negative offset. The uuid is read from local save
		/// data at call time.
		/// </summary>
		public static IEnumerator UserRegistertime()
		{
			System.Action<ApiUserRegistertime> onComplete = (ApiUserRegistertime res) => {
				long now = Caltenex.WebNetwork.Utility.ToUnixTime(System.DateTime.Now);
				// The offset is server minus local, so adding it to a local Unix time gives the
				// server's time.
				Caltenex.WebNetwork.Utility.ServerUnixTimeOffset = res.response.replace.server_time - now;
			};
			string uuid = Tiger.Common.Data.Instance.local_save.uuid;
			var api = new ApiUserRegistertime(uuid);
			return ApiControl.ApiFilter2(api, (ApiUserRegistertime res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// Sets up a new account. A new random GUID is generated on every call and sent with the
		/// user name, device identifiers and store currency code. The GUID is passed only to the
		/// request here, so keeping it for later calls such as Prelogin, which reads the uuid from
		/// local save, is left to other code.
		/// </summary>
		public static IEnumerator UserCreate(string userName, System.Action<ApiUserCreate> onComplete = null)
		{
			System.Console.WriteLine("NewGuid");
			string uuid = System.Guid.NewGuid().ToString();
			System.Console.WriteLine("Answers Digits");
			// The sign-up analytics event is logged at call time, before the request is sent, so
			// it is recorded even when account creation fails.
			Fabric.Answers.Answers.LogSignUp("Digits", true);
			string device_id = string.Empty;
			string ad_id = string.Empty;
			string country_code = string.Empty;
			string currency_code = string.Empty;
			string device_model = SystemInfo.deviceModel;
			string device_info = SystemInfo.operatingSystem;
			// The identifier strings start empty and are then overwritten from SystemIdentifer and
			// StoreManager. The same sequence recurs in every method that sends device data.
			device_id = Tiger.Common.SystemIdentifer.ANDROID_ID;
			ad_id = Tiger.Common.SystemIdentifer.ADID;
			country_code = Tiger.Common.SystemIdentifer.COUNTRY_CODE;
			currency_code = Tiger.Common.StoreManager.Instance.GetCurrencyCode();
			System.Console.WriteLine("ApiUserCreate");
			// SetRequest takes the values positionally: uuid, name, then device, advertising,
			// country and currency values, then model and operating system.
			var api = new ApiUserCreate().SetRequest(uuid, userName, device_id, ad_id, country_code, currency_code, device_model, device_info);
			return ApiControl.ApiFilter2(api, (ApiUserCreate res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator Prelogin(System.Action<ApiUserPrelogin> onComplete = null)
		{
			string device_info = SystemInfo.operatingSystem;
			// Prelogin sends the uuid kept in local save data together with the operating system
			// string.
			string uuid = Tiger.Common.Data.Instance.local_save.uuid;
			var api = new ApiUserPrelogin().SetRequest(uuid, device_info);
			return ApiControl.ApiFilter2(api, (ApiUserPrelogin res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// Login sends no uuid of its own, only the device, advertising, country and currency
		/// values. The login analytics event is logged at call time, whatever the result.
		/// </summary>
		public static IEnumerator Login(System.Action<ApiUserLogin> onComplete = null)
		{
			string device_id = string.Empty;
			string ad_id = string.Empty;
			string country_code = string.Empty;
			string currency_code = string.Empty;
			device_id = Tiger.Common.SystemIdentifer.ANDROID_ID;
			ad_id = Tiger.Common.SystemIdentifer.ADID;
			country_code = Tiger.Common.SystemIdentifer.COUNTRY_CODE;
			currency_code = Tiger.Common.StoreManager.Instance.GetCurrencyCode();
			Fabric.Answers.Answers.LogLogin("Digits", true);
			var api = new ApiUserLogin(device_id, ad_id, country_code, currency_code);
			return ApiControl.ApiFilter2(api, (ApiUserLogin res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator UserInfo(System.Action<ApiUserInformation> onComplete = null)
		{
			var api = new ApiUserInformation();
			return ApiControl.ApiFilter2(api, (ApiUserInformation res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// The new name goes to the server as given; no length or content check happens here.
		/// </summary>
		public static IEnumerator UserName(string userName, System.Action<ApiUserSetname> onComplete = null)
		{
			var api = new ApiUserSetname().SetRequest(userName);
			return ApiControl.ApiFilter2(api, (ApiUserSetname res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator UserComment(string userComment, System.Action<ApiUserSetcomment> onComplete = null)
		{
			var api = new ApiUserSetcomment().SetRequest(userComment);
			return ApiControl.ApiFilter2(api, (ApiUserSetcomment res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator UserFavoriteCard(long card_id, System.Action<ApiUserChangefavcard> onComplete = null)
		{
			var api = new ApiUserChangefavcard().SetRequest(card_id);
			return ApiControl.ApiFilter2(api, (ApiUserChangefavcard res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// The consume type enum is cast to its integer value for the request.
		/// </summary>
		public static IEnumerator UserStaminaRecover(ApiUserRecoverstamina.ConsumeType consume_type, System.Action<ApiUserRecoverstamina> onComplete = null)
		{
			var api = new ApiUserRecoverstamina().SetRequest((int)(consume_type));
			return ApiControl.ApiFilter2(api, (ApiUserRecoverstamina res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator UserDegree(uint degree_id, System.Action<ApiUserSetdegree> onComplete = null)
		{
			var api = new ApiUserSetdegree(degree_id);
			return ApiControl.ApiFilter2(api, (ApiUserSetdegree res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// birthday is passed through as a single integer with no checking here.
		/// </summary>
		public static IEnumerator UserRegisterbirthday(int birthday, System.Action<ApiUserRegisterbirthday> onComplete = null)
		{
			var api = new ApiUserRegisterbirthday(birthday);
			return ApiControl.ApiFilter2(api, (ApiUserRegisterbirthday res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator ChapterList(System.Action<ApiChapterList> onComplete = null)
		{
			var api = new ApiChapterList();
			return ApiControl.ApiFilter2(api, (ApiChapterList res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// event_id selects which limited chapter to unlock; only result 0 counts as success.
		/// </summary>
		public static IEnumerator ChapterUnlockLimited(uint event_id, System.Action<ApiChapterUnlocklimited> onComplete = null)
		{
			var api = new ApiChapterUnlocklimited().SetRequest(event_id);
			return ApiControl.ApiFilter2(api, (ApiChapterUnlocklimited res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator BattleFriendList(System.Action<ApiStageFriendteamlist> onComplete = null)
		{
			var api = new ApiStageFriendteamlist();
			return ApiControl.ApiFilter2(api, (ApiStageFriendteamlist res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// Sets the battle mode to Single and clears ResultData.current as soon as this is called,
		/// before anything is sent, so a failed start still leaves the mode switched and the
		/// results cleared. friendId, chapter_id, battle_mode and friendTeamTotalPower default to 0
		/// when omitted.
		/// </summary>
		public static IEnumerator BattleStart(uint stageId, int deckId, long friendId = 0, uint chapter_id = 0, uint battle_mode = 0, uint friendTeamTotalPower = 0, System.Action<ApiStageStart> onComplete = null)
		{
			// The stage id is logged as the analytics level name at call time.
			Fabric.Answers.Answers.LogLevelStart(stageId.ToString());

			ApiControl.SetBattleMode(Tiger.Common.GameStatus.BattleMode.Single);
			string device_id = string.Empty;
			string ad_id = string.Empty;
			string country_code = string.Empty;
			string currency_code = string.Empty;
			device_id = Tiger.Common.SystemIdentifer.ANDROID_ID;
			ad_id = Tiger.Common.SystemIdentifer.ADID;
			country_code = Tiger.Common.SystemIdentifer.COUNTRY_CODE;
			currency_code = Tiger.Common.StoreManager.Instance.GetCurrencyCode();
			ResultData.current.Clear();
			var api = new ApiStageStart().SetRequest(stageId, deckId, friendId, chapter_id, battle_mode, device_id, ad_id, country_code, currency_code, friendTeamTotalPower);
			return ApiControl.ApiFilter2(api, (ApiStageStart res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// The analytics level-end success flag is true only when battle_result is 0. Unlike
		/// BattleStart, this leaves the battle mode and ResultData untouched, and it takes a
		/// per-call onError for any result other than 0.
		/// </summary>
		public static IEnumerator BattleFinish(uint stageId, int battle_result, int[] challengeList, int[] rival_list, uint alive_num, System.Action<ApiStageFinish> onComplete = null, System.Action<ApiStageFinish> onError = null)
		{
			Fabric.Answers.Answers.LogLevelEnd(stageId.ToString(), null, battle_result == 0);
			string device_id = string.Empty;
			string ad_id = string.Empty;
			string country_code = string.Empty;
			string currency_code = string.Empty;
			device_id = Tiger.Common.SystemIdentifer.ANDROID_ID;
			ad_id = Tiger.Common.SystemIdentifer.ADID;
			country_code = Tiger.Common.SystemIdentifer.COUNTRY_CODE;
			currency_code = Tiger.Common.StoreManager.Instance.GetCurrencyCode();
			var api = new ApiStageFinish(battle_result, challengeList, rival_list, device_id, ad_id, country_code, currency_code, alive_num);
			return ApiControl.ApiFilter2(api, (ApiStageFinish res) => {
				ApiControl.ApiHandle(res, onComplete, onError, 0);
			});
		}

		/// <summary>
		/// Multiplayer counterpart of BattleStart. It switches the mode to Multi and clears results
		/// at call time, and it reads join_type from the lobby's current room data, which must be
		/// available when this is called.
		/// </summary>
		public static IEnumerator MultiStart(uint stage_id = 0, bool is_host = false, string room_name = "", uint myTeamTotalPower = 0, System.Action<ApiRpcStagestart> onComplete = null, System.Action<ApiRpcStagestart> onError = null)
		{
			Fabric.Answers.Answers.LogLevelStart(stage_id.ToString());

			ApiControl.SetBattleMode(Tiger.Common.GameStatus.BattleMode.Multi);
			string device_id = string.Empty;
			string ad_id = string.Empty;
			string country_code = string.Empty;
			string currency_code = string.Empty;
			// join_type is read once here, so a later change to the room data does not reach this
			// request.
			int join_type = Tiger.Photon.LobbyData.Instance.GetRoomData().join_type;
			device_id = Tiger.Common.SystemIdentifer.ANDROID_ID;
			ad_id = Tiger.Common.SystemIdentifer.ADID;
			country_code = Tiger.Common.SystemIdentifer.COUNTRY_CODE;
			currency_code = Tiger.Common.StoreManager.Instance.GetCurrencyCode();
			ResultData.current.Clear();
			var api = new ApiRpcStagestart().SetRequest(stage_id, is_host, room_name, device_id, ad_id, country_code, currency_code, join_type);
			return ApiControl.ApiFilter2(api, (ApiRpcStagestart res) => {
				ApiControl.ApiHandle(res, onComplete, onError, 0);
			});
		}

		/// <summary>
		/// isHost and roomName are sent along with the battle outcome, and isAlive is copied into
		/// is_alive unchanged.
		/// </summary>
		public static IEnumerator MultiBattleFinish(uint stageId, int battleResult, int[] challengeList, int[] rivalList, bool isHost, string roomName, bool isAlive, System.Action<ApiRpcStagefinish> onComplete = null, System.Action<ApiRpcStagefinish> onError = null)
		{
			Fabric.Answers.Answers.LogLevelEnd(stageId.ToString(), null, battleResult == 0);
			string device_id = string.Empty;
			string ad_id = string.Empty;
			string country_code = string.Empty;
			string currency_code = string.Empty;
			bool is_alive = isAlive;

			device_id = Tiger.Common.SystemIdentifer.ANDROID_ID;
			ad_id = Tiger.Common.SystemIdentifer.ADID;
			country_code = Tiger.Common.SystemIdentifer.COUNTRY_CODE;
			currency_code = Tiger.Common.StoreManager.Instance.GetCurrencyCode();
			var api = new ApiRpcStagefinish(battleResult, challengeList, rivalList, isHost, roomName, device_id, ad_id, country_code, currency_code, is_alive);
			return ApiControl.ApiFilter2(api, (ApiRpcStagefinish res) => {
				ApiControl.ApiHandle(res, onComplete, onError, 0);
			});
		}

		/// <summary>
		/// No arguments are needed; only result 0 counts as success, and anything else reaches
		/// onError after the shared reporting.
		/// </summary>
		public static IEnumerator BattleContinue(System.Action<ApiStageContinue> onComplete = null, System.Action<ApiStageContinue> onError = null)
		{
			var api = new ApiStageContinue();
			return ApiControl.ApiFilter2(api, (ApiStageContinue res) => {
				ApiControl.ApiHandle(res, onComplete, onError, 0);
			});
		}

		/// <summary>
		/// Logs the stage id and completion flag as a warning, then sends only the StageId from the
		/// Stage, along with the chapter and battle mode.
		/// </summary>
		public static IEnumerator StageSkip(Stage stage, uint chapter_id, uint battle_mode, System.Action<ApiStageSkip> onComplete = null)
		{
			Debug.LogWarningFormat("SpeedSortie: {0}, {1}", stage.StageId, stage.IsComplete);
			var api = new ApiStageSkip(stage.StageId, chapter_id, battle_mode);
			return ApiControl.ApiFilter2(api, (ApiStageSkip res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// Logs a level-start analytics event as BattleStart does, but changes neither the battle
		/// mode nor ResultData.
		/// </summary>
		public static IEnumerator StageTalk(uint stageId, uint chapter_id, uint battle_mode, System.Action<ApiStageTalk> onComplete = null)
		{
			Fabric.Answers.Answers.LogLevelStart(stageId.ToString());
			var api = new ApiStageTalk(stageId, chapter_id, battle_mode);
			return ApiControl.ApiFilter2(api, (ApiStageTalk res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// GameStatus.CurrentBattleMode is shared state. In this file BattleStart, MultiStart,
		/// PvpVsinfo and RaidStart set it.
		/// </summary>
		private static void SetBattleMode(Tiger.Common.GameStatus.BattleMode mode)
		{
			Tiger.Common.GameStatus.CurrentBattleMode = mode;
		}

		/// <summary>
		/// Costume change.
		/// </summary>
		/// <returns>The change.</returns>
		/// <param name="charaUid">Chara uid.</param>
		/// <param name="hairId">Hair identifier.</param>
		/// <param name="bodyId">Body identifier.</param>
		/// <param name="onComplete">On complete.</param>
		public static IEnumerator CostumeChange(int charaUid, int hairId, int bodyId, System.Action<ApiCostumeChange> onComplete = null)
		{
			// The character uid and the hair and body ids are sent as one change request.
			var api = new ApiCostumeChange().SetRequest(charaUid, hairId, bodyId);
			return ApiControl.ApiFilter2(api, (ApiCostumeChange res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// Costumes the set state.
		/// </summary>
		/// <returns>The set state.</returns>
		/// <param name="costume">Costume.</param>
		/// <param name="onComplete">On complete.</param>
		public static IEnumerator CostumeSetstate(NwoCostumeflag[] costume, System.Action<ApiCostumeSetstate> onComplete = null)
		{
			// The costume flag array is passed to the request as given.
			var api = new ApiCostumeSetstate().SetRequest(costume);
			return ApiControl.ApiFilter2(api, (ApiCostumeSetstate res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// Only the talk id is sent.
		/// </summary>
		public static IEnumerator CharacterTalk(uint talkId, System.Action<ApiCharacterTalk> onComplete = null)
		{
			var api = new ApiCharacterTalk().SetRequest(talkId);
			return ApiControl.ApiFilter2(api, (ApiCharacterTalk res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator GashaList(System.Action<ApiGashaList> onComplete = null)
		{
			var api = new ApiGashaList();
			return ApiControl.ApiFilter2(api, (ApiGashaList res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// Only the button_id of the Gasha.Button is sent. The optional onError lets purchase
		/// screens react to a refused purchase on top of the shared error event.
		/// </summary>
		public static IEnumerator GashaPurchase(Gasha.Button gashaButton, System.Action<ApiGashaPurchase> onComplete = null, System.Action<ApiGashaPurchase> onError = null)
		{
			var api = new ApiGashaPurchase().SetRequest(gashaButton.button_id);
			return ApiControl.ApiFilter2(api, (ApiGashaPurchase res) => {
				ApiControl.ApiHandle(res, onComplete, onError, 0);
			});
		}

		public static IEnumerator ShopList(System.Action<ApiShopList> onComplete = null)
		{
			var api = new ApiShopList();
			return ApiControl.ApiFilter2(api, (ApiShopList res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator CashpointShoplist(System.Action<ApiCashpointShoplist> onComplete = null)
		{
			var api = new ApiCashpointShoplist();
			return ApiControl.ApiFilter2(api, (ApiCashpointShoplist res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator ShopPurchase(uint shopId, System.Action<ApiShopPurchase> onComplete = null, System.Action<ApiShopPurchase> onError = null)
		{
			// The shop id is sent alone; like GashaPurchase, this accepts a per-call onError.
			var api = new ApiShopPurchase().SetRequest(shopId);
			return ApiControl.ApiFilter2(api, (ApiShopPurchase res) => {
				ApiControl.ApiHandle(res, onComplete, onError, 0);
			});
		}

		/// <summary>
		/// order_by and view_conditions shape the returned list. PresentReceipt sends the same two
		/// values along with the ids.
		/// </summary>
		public static IEnumerator PresentList(int order_by, uint[] view_conditions, System.Action<ApiPresentList> onComplete = null)
		{
			var api = new ApiPresentList(order_by, view_conditions);
			return ApiControl.ApiFilter2(api, (ApiPresentList res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator PresentHistory(System.Action<ApiPresentHistory> onComplete = null)
		{
			var api = new ApiPresentHistory();
			return ApiControl.ApiFilter2(api, (ApiPresentHistory res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator PresentReceipt(long present_id, int order_by, uint[] view_conditions, System.Action<ApiPresentReceipt> onComplete = null)
		{
			// Wraps the single id in a one-element array and delegates to the array overload, so
			// both paths build the same request.
			return PresentReceipt(new[] { present_id }, order_by, view_conditions, onComplete);
		}

		public static IEnumerator PresentReceipt(long[] present_ids, int order_by, uint[] view_conditions, System.Action<ApiPresentReceipt> onComplete = null)
		{
			var api = new ApiPresentReceipt(present_ids, order_by, view_conditions);
			return ApiControl.ApiFilter2(api, (ApiPresentReceipt res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// Converts each team of the deck in index order with NetConvert.Convert, and deck.number
		/// becomes the deck id. A deck with an empty team array sends an empty team list.
		/// </summary>
		public static IEnumerator TeamSet(Deck deck, System.Action<ApiTeamSet> onComplete = null)
		{
			int deck_id = deck.number;
			List<NwoTeam> nwte = new List<NwoTeam>();
			for (int i = 0; i < deck.team.Length; i++) {
				nwte.Add(NetConvert.Convert(deck.team[i]));
			}
			NwoTeam[] team = nwte.ToArray();

			var api = new ApiTeamSet().SetRequest(deck_id, team);
			return ApiControl.ApiFilter2(api, (ApiTeamSet res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator CardLevelUp(Card card, Item[] item_list, System.Action<ApiCardEnhance> onComplete = null)
		{
			// Only the card's id is sent, with item_list converted in one call.
			var api = new ApiCardEnhance().SetRequest(card.id, NetConvert.Convert(item_list));
			return ApiControl.ApiFilter2(api, (ApiCardEnhance res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator CardLimitUp(Card card, System.Action<ApiCardBreakthroughlimit> onComplete = null)
		{
			var api = new ApiCardBreakthroughlimit().SetRequest(card.id);
			return ApiControl.ApiFilter2(api, (ApiCardBreakthroughlimit res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator CardRarityUp(Card card, System.Action<ApiCardEvolve> onComplete = null)
		{
			var api = new ApiCardEvolve().SetRequest(card.id);
			return ApiControl.ApiFilter2(api, (ApiCardEvolve res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator CardSkillUp(Card card, Card.Skill skill, Item[] item_list, System.Action<ApiCardSkillenhance> onComplete = null)
		{
			// The card id and the skill's index identify which skill to enhance; the items are
			// converted as in CardLevelUp.
			var api = new ApiCardSkillenhance().SetRequest(card.id, skill.index, NetConvert.Convert(item_list));
			return ApiControl.ApiFilter2(api, (ApiCardSkillenhance res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator CardLuckUp(Card card, Card[] material_card, System.Action<ApiCardReinforcement> onComplete = null)
		{
			// Material cards are reduced to their ids in array order. Example: materials with ids
			// 11 and 12 send card.id plus {11, 12}.
			var api = new ApiCardReinforcement().SetRequest(card.id, material_card.Select(a =>
				 a.id).ToArray());
			return ApiControl.ApiFilter2(api, (ApiCardReinforcement res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator CardState(Card[] card_list, System.Action<ApiCardSetstate> onComplete = null)
		{
			// Null entries are dropped before conversion, so {cardA, null, cardB} sends two flags
			// and an all-null array sends none.
			var flag_list = card_list.Where((Card card) => card != null).Select<Card, NwoCardflag>(NetConvert.ConvertFlag).ToArray();
			var api = new ApiCardSetstate().SetRequest(flag_list);
			return ApiControl.ApiFilter2(api, (ApiCardSetstate res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator CardSale(long[] cardIds, System.Action<ApiCardSell> onComplete = null)
		{
			// The card ids are forwarded as given.
			var api = new ApiCardSell().SetRequest(cardIds);
			return ApiControl.ApiFilter2(api, (ApiCardSell res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator TankReinforcement(long tank_id, NwoItem[] item_list, System.Action<ApiTankReinforcement> onComplete = null)
		{
			// The tank id and already converted NwoItem array go straight to the request.
			var api = new ApiTankReinforcement().SetRequest(tank_id, item_list);
			return ApiControl.ApiFilter2(api, (ApiTankReinforcement res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// Unlike CardState, entries are converted without a null filter. There is no onComplete,
		/// so a successful response is not passed on, but a failure still goes through OnError and
		/// the onError event.
		/// </summary>
		public static IEnumerator TankState(params Tank[] tank_list)
		{
			var flag_list = tank_list.Select<Tank, NwoTankflag>(NetConvert.ConvertFlag).ToArray();
			var api = new ApiTankSetstate().SetRequest(flag_list);
			return ApiControl.ApiFilter2(api, (ApiTankSetstate res) => {
				ApiControl.ApiHandle<ApiTankSetstate>(res, null, 0);
			});
		}

		public static IEnumerator TankSale(Tank[] tank_list, System.Action<ApiTankSell> onComplete = null)
		{
			// Tanks are reduced to their ids in the order given.
			var tank_ids = tank_list.Select(tank =>  tank.id).ToArray();
			var api = new ApiTankSell().SetRequest(tank_ids);
			return ApiControl.ApiFilter2(api, (ApiTankSell res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator FriendSearch(long search_id, System.Action<ApiFriendSearch> onComplete = null)
		{
			var api = new ApiFriendSearch().SetRequest(search_id);
			return ApiControl.ApiFilter2(api, (ApiFriendSearch res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// The list of search ids is sent as one request.
		/// </summary>
		public static IEnumerator FriendSearchList(List<long> search_id_list, System.Action<ApiFriendSearchlist> onComplete = null)
		{
			var api = new ApiFriendSearchlist().SetRequest(search_id_list);
			return ApiControl.ApiFilter2(api, (ApiFriendSearchlist res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator FriendFollowlist(System.Action<ApiFriendFollowlist> onComplete = null)
		{
			var api = new ApiFriendFollowlist();
			return ApiControl.ApiFilter2(api, (ApiFriendFollowlist res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator FriendFollow(long search_id, System.Action<ApiFriendFollow> onComplete = null)
		{
			// Wraps one id in a new list and defers to the list overload, so single and batch
			// follows go through the same request.
			List<long> search_id_list = new List<long>();
			search_id_list.Add(search_id);
			return ApiControl.FriendFollow(search_id_list, onComplete);
		}

		public static IEnumerator FriendFollow(List<long> search_id, System.Action<ApiFriendFollow> onComplete = null)
		{
			var api = new ApiFriendFollow().SetRequest(search_id);
			return ApiControl.ApiFilter2(api, (ApiFriendFollow res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator FriendUnfollow(long search_id, System.Action<ApiFriendUnfollow> onComplete = null)
		{
			// Unfollow takes a single id; there is no list form here.
			var api = new ApiFriendUnfollow().SetRequest(search_id);
			return ApiControl.ApiFilter2(api, (ApiFriendUnfollow res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator FriendFollowerlist(System.Action<ApiFriendFollowerlist> onComplete = null)
		{
			var api = new ApiFriendFollowerlist();
			return ApiControl.ApiFilter2(api, (ApiFriendFollowerlist res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator FriendReject(long search_id, System.Action<ApiFriendReject> onComplete = null)
		{
			// Reject takes one id, like FriendUnfollow.
			var api = new ApiFriendReject().SetRequest(search_id);
			return ApiControl.ApiFilter2(api, (ApiFriendReject res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/* Gooutシステム */
		public static IEnumerator GooutList(System.Action<ApiGooutList> onComplete = null)
		{
			var api = new ApiGooutList();
			return ApiControl.ApiFilter2(api, (ApiGooutList res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator GooutDeparture(int sortId, uint charaUid, uint stageId, bool useItem, uint costTimeSlotno, System.Action<ApiGooutDeparture> onComplete = null)
		{
			// All five departure values are forwarded as given. sortId is also the single argument
			// of GooutCancel, GooutForce and GooutResult.
			var api = new ApiGooutDeparture().SetRequest(sortId, charaUid, stageId, useItem, costTimeSlotno);
			return ApiControl.ApiFilter2(api, (ApiGooutDeparture res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator GooutCancel(int sortId, System.Action<ApiGooutCancel> onComplete = null)
		{
			// Cancel, force and result each send only the sortId.
			var api = new ApiGooutCancel().SetRequest(sortId);
			return ApiControl.ApiFilter2(api, (ApiGooutCancel res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator GooutForce(int sortId, System.Action<ApiGooutForce> onComplete = null)
		{
			var api = new ApiGooutForce().SetRequest(sortId);
			return ApiControl.ApiFilter2(api, (ApiGooutForce res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator GooutResult(int sortId, System.Action<ApiGooutResult> onComplete = null)
		{
			var api = new ApiGooutResult().SetRequest(sortId);
			return ApiControl.ApiFilter2(api, (ApiGooutResult res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/* キャラクタータッチ */
		public static IEnumerator CharacterTouch(uint charaUid, uint place_id, System.Action<ApiCharacterTouch> onComplete = null)
		{
			// The character uid and place id are sent together.
			var api = new ApiCharacterTouch().SetRequest(charaUid, place_id);
			return ApiControl.ApiFilter2(api, (ApiCharacterTouch res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator MissionList(System.Action<ApiMissionList> onComplete = null)
		{
			var api = new ApiMissionList();
			return ApiControl.ApiFilter2(api, (ApiMissionList res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// Uploads the local sound and option settings only when they differ from the configuration
		/// last stored from the server. Each float volume is scaled by 100 and truncated, so 0.755
		/// becomes 75 and 1.0 becomes 100. If every field matches, clientConfig goes back to null
		/// and null is sent instead of a configuration.
		/// </summary>
		public static IEnumerator HomeInformation(bool force_update = false, System.Action<ApiHomeInformation> onComplete = null)
		{
			string device_id = string.Empty;
			string ad_id = string.Empty;
			string country_code = string.Empty;
			string currency_code = string.Empty;
			NwoConfiguration clientConfig = null;
			// With no stored server configuration nothing is compared, and clientConfig stays
			// null.
			NwoConfiguration configuration = Tiger.Common.Data.Instance.network_data.nwoConfiguration;
			if (configuration != null) {
				clientConfig = new NwoConfiguration();
				clientConfig.bgm_volume = (int)(Tiger.Common.LocalSaveData.Instance.bgm_volume * 100f);
				clientConfig.se_volume = (int)(Tiger.Common.LocalSaveData.Instance.se_volume * 100f);
				clientConfig.voice_volume = (int)(Tiger.Common.LocalSaveData.Instance.voice_volume * 100f);
				clientConfig.is_bgm_mute = Tiger.Common.LocalSaveData.Instance.bgm_mute;
				clientConfig.is_se_mute = Tiger.Common.LocalSaveData.Instance.se_mute;
				clientConfig.is_voice_mute = Tiger.Common.LocalSaveData.Instance.voice_mute;
				clientConfig.is_push_notification = Tiger.Common.LocalSaveData.Instance.push_notification;
				clientConfig.is_battle_use_extra_on_auto = Tiger.Common.LocalSaveData.Instance.battle_use_extra_on_auto;
				clientConfig.is_scenario_skip = Tiger.Common.LocalSaveData.Instance.scenario_skip;

				// The non-short-circuit & evaluates every comparison. The outcome equals that of
				// &&, true only when all nine fields match.
				if (	clientConfig.bgm_volume == configuration.bgm_volume
				 & clientConfig.se_volume == configuration.se_volume
				 & clientConfig.voice_volume == configuration.voice_volume
				 & clientConfig.is_bgm_mute == configuration.is_bgm_mute
				 & clientConfig.is_se_mute == configuration.is_se_mute
				 & clientConfig.is_voice_mute == configuration.is_voice_mute
				 & clientConfig.is_push_notification == configuration.is_push_notification
				 & clientConfig.is_battle_use_extra_on_auto == configuration.is_battle_use_extra_on_auto
				 & clientConfig.is_scenario_skip == configuration.is_scenario_skip) {
					clientConfig = null;
				}
				// The stored server configuration is cleared after a single comparison. Later
				// calls therefore send a null configuration until other code stores a new one.
				Tiger.Common.Data.Instance.network_data.nwoConfiguration = null;
			}

			device_id = Tiger.Common.SystemIdentifer.ANDROID_ID;
			ad_id = Tiger.Common.SystemIdentifer.ADID;
			country_code = Tiger.Common.SystemIdentifer.COUNTRY_CODE;
			currency_code = Tiger.Common.StoreManager.Instance.GetCurrencyCode();

			var api = new ApiHomeInformation().SetRequest(force_update, device_id, ad_id, country_code, currency_code, clientConfig);
			return ApiControl.ApiFilter2(api, (ApiHomeInformation res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator WorldmapInformation(System.Action<ApiWorldmapInformation> onComplete = null)
		{
			var api = new ApiWorldmapInformation();
			return ApiControl.ApiFilter2(api, (ApiWorldmapInformation res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// An empty introduction is replaced with placeholder text before sending. A null
		/// introduction is not, because null does not equal string.Empty. Accepted results come
		/// only from okCode, so calling this with no codes makes every response, 0 included, take
		/// the failure path.
		/// </summary>
		public static IEnumerator ClubRegister(string name, uint mark_id, string introduction, uint policy, uint auth, System.Action<ApiClubRegister> resultAction = null, params int[] okCode)
		{
			var api = new ApiClubRegister().SetRequest(name, mark_id, introduction == string.Empty ? "（クラブ紹介文）" : introduction, policy, auth);
			return ApiControl.ApiFilter2(api, (ApiClubRegister res) => {
				ApiControl.ApiHandle(res, resultAction, okCode);
			});
		}

		public static IEnumerator ClubSearch(int clubId, uint policyType, uint approvalType, uint favoriteCharaId, string name, uint limit, System.Action<ApiClubSearch> onComplete = null)
		{
			var api = new ApiClubSearch().SetRequest(clubId, name);
			return ApiControl.ApiFilter2(api, (ApiClubSearch res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator ClubEdit(uint markId, string introduction, uint policyType, uint approvalType, System.Action<ApiClubEdit> onComplete = null)
		{
			// The mark, introduction and both policy values are sent as given; unlike
			// ClubRegister, an empty introduction is not replaced.
			var api = new ApiClubEdit().SetRequest(markId, introduction, policyType, approvalType);
			return ApiControl.ApiFilter2(api, (ApiClubEdit res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator ClubInfo(System.Action<ApiClubInfo> onComplete = null)
		{
			var api = new ApiClubInfo();
			return ApiControl.ApiFilter2(api, (ApiClubInfo res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator ClubApproveList(System.Action<ApiClubApprovelist> onComplete = null)
		{
			// clubApplying in the current player's club data is cleared at call time, before the
			// response arrives, so it reads null while the request is in flight and after a
			// failure.
			PlayerStatus.current.club.clubApplying = null;
			var api = new ApiClubApprovelist();
			return ApiControl.ApiFilter2(api, (ApiClubApprovelist res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator ClubApplying(System.Action<ApiClubApplying> onComplete = null)
		{
			// Same clearing of clubApplying as in ClubApproveList.
			PlayerStatus.current.club.clubApplying = null;
			var api = new ApiClubApplying();
			return ApiControl.ApiFilter2(api, (ApiClubApplying res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator FriendExpandfollowlist(System.Action<ApiFriendExpandfollowlist> onComplete = null)
		{
			// FriendExpandfollowlist clears the same clubApplying field at call time.
			PlayerStatus.current.club.clubApplying = null;
			var api = new ApiFriendExpandfollowlist();
			return ApiControl.ApiFilter2(api, (ApiFriendExpandfollowlist res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator ClubNotificationlist(System.Action<ApiClubNotificationlist> onComplete = null)
		{
			var api = new ApiClubNotificationlist();
			return ApiControl.ApiFilter2(api, (ApiClubNotificationlist res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator ClubInvitation(long targetUserId, System.Action<ApiClubInvitation> onComplete = null)
		{
			// Invitation and its cancellation each send only the target user id.
			var api = new ApiClubInvitation().SetRequest(targetUserId);
			return ApiControl.ApiFilter2(api, (ApiClubInvitation res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator ClubCancelinvite(long targetUserId, System.Action<ApiClubCancelinvite> onComplete = null)
		{
			var api = new ApiClubCancelinvite().SetRequest(targetUserId);
			return ApiControl.ApiFilter2(api, (ApiClubCancelinvite res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator ClubAllowinvite(long club_id, System.Action<ApiClubAllowinvite> onComplete = null)
		{
			var api = new ApiClubAllowinvite().SetRequest(club_id);
			return ApiControl.ApiFilter2(api, (ApiClubAllowinvite res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// Refusal takes a list of club ids, while ClubAllowinvite takes a single one.
		/// </summary>
		public static IEnumerator ClubRefuseinvite(List<long> club_id, System.Action<ApiClubRefuseinvite> onComplete = null)
		{
			var api = new ApiClubRefuseinvite().SetRequest(club_id);
			return ApiControl.ApiFilter2(api, (ApiClubRefuseinvite res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator ClubApproverequest(int clubId, System.Action<ApiClubApproverequest> onComplete = null)
		{
			// The int club id is widened to long for the request.
			var api = new ApiClubApproverequest((long)clubId);
			return ApiControl.ApiFilter2(api, (ApiClubApproverequest res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator ClubApproveresult(long target_user_profile_id, bool is_approved, System.Action<ApiClubApproveresult> onComplete = null)
		{
			// One request both approves and rejects; is_approved carries the decision.
			var api = new ApiClubApproveresult().SetRequest(target_user_profile_id, is_approved);
			return ApiControl.ApiFilter2(api, (ApiClubApproveresult res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator ClubDonenotificationlist(List<long> notificationIdList, System.Action<ApiClubDonenotificationlist> onComplete = null)
		{
			// The notification ids are passed to the constructor rather than through SetRequest.
			var api = new ApiClubDonenotificationlist(notificationIdList);
			return ApiControl.ApiFilter2(api, (ApiClubDonenotificationlist res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator ClubLeave(int clubId, System.Action<ApiClubLeave> onComplete = null)
		{
			var api = new ApiClubLeave();
			return ApiControl.ApiFilter2(api, (ApiClubLeave res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator ClubBreakup(int clubId, System.Action<ApiClubBreakup> onComplete = null)
		{
			var api = new ApiClubBreakup();
			return ApiControl.ApiFilter2(api, (ApiClubBreakup res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator ClubCancelRequest(System.Action<ApiClubCancelrequest> onComplete = null)
		{
			var api = new ApiClubCancelrequest();
			return ApiControl.ApiFilter2(api, (ApiClubCancelrequest res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// Only the id of the user to remove is sent.
		/// </summary>
		public static IEnumerator ClubExpulsion(long explusionUserId, System.Action<ApiClubExpulsion> onComplete = null)
		{
			var api = new ApiClubExpulsion().SetRequest(explusionUserId);
			return ApiControl.ApiFilter2(api, (ApiClubExpulsion res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator ClubMemberlist(int clubId, System.Action<ApiClubMemberlist> onComplete = null)
		{
			var api = new ApiClubMemberlist();
			return ApiControl.ApiFilter2(api, (ApiClubMemberlist res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator ClubClublist(List<long> clubId, System.Action<ApiClubClublist> onComplete = null)
		{
			// The list of club ids is sent in one request.
			var api = new ApiClubClublist().SetRequest(clubId);
			return ApiControl.ApiFilter2(api, (ApiClubClublist res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator ClubInvitedlist(System.Action<ApiClubInvitedlist> onComplete = null)
		{
			var api = new ApiClubInvitedlist();
			return ApiControl.ApiFilter2(api, (ApiClubInvitedlist res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator ClubInviterlist(System.Action<ApiClubInviterlist> onComplete = null)
		{
			var api = new ApiClubInviterlist();
			return ApiControl.ApiFilter2(api, (ApiClubInviterlist res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator ClubTransfermaster(long target_user_profile_id, System.Action<ApiClubTransfermaster> onComplete = null)
		{
			var api = new ApiClubTransfermaster().SetRequest(target_user_profile_id);
			return ApiControl.ApiFilter2(api, (ApiClubTransfermaster res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// As in ClubRegister, accepted results come only from okCode, so callers choose which
		/// check-word results count as success.
		/// </summary>
		public static IEnumerator ChatCheckword(string text, System.Action<ApiChatCheckword> onComplete = null, params int[] okCode)
		{
			var api = new ApiChatCheckword(text);
			return ApiControl.ApiFilter2(api, (ApiChatCheckword res) => {
				ApiControl.ApiHandle(res, onComplete, okCode);
			});
		}

		public static IEnumerator ClubBlock(long userProfileId, System.Action<ApiClubBlock> onComplete = null)
		{
			// Block and unblock each send a single profile id.
			var api = new ApiClubBlock().SetRequest(userProfileId);
			return ApiControl.ApiFilter2(api, (ApiClubBlock res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator ClubUnblock(long userProfileId, System.Action<ApiClubUnblock> onComplete = null)
		{
			var api = new ApiClubUnblock().SetRequest(userProfileId);
			return ApiControl.ApiFilter2(api, (ApiClubUnblock res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator AlbumUpdate(long[] update_card_ids, System.Action<ApiAlbumUpdate> onComplete = null)
		{
			// The card ids are forwarded as given.
			var api = new ApiAlbumUpdate().SetRequest(update_card_ids);
			return ApiControl.ApiFilter2(api, (ApiAlbumUpdate res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// Both handlers are parameters without defaults, so every caller has to pass a success and
		/// a failure path, even if null.
		/// </summary>
		public static IEnumerator CashpointPrepurchase(string productId, System.Action<ApiCashpointGoogleprepurchase> onComplete, System.Action<ApiCashpointGoogleprepurchase> onError)
		{
			var api = new ApiCashpointGoogleprepurchase().SetRequest(productId);
			return ApiControl.ApiFilter2(api, (ApiCashpointGoogleprepurchase res) => {
				ApiControl.ApiHandle(res, onComplete, onError, 0);
			});
		}

		public static IEnumerator CashpointPurchase(string originalJson, string signature, System.Action<ApiCashpointGooglepurchase> onComplete, System.Action<ApiCashpointGooglepurchase> onError)
		{
			// originalJson and signature are forwarded unchanged.
			var api = new ApiCashpointGooglepurchase().SetRequest(originalJson, signature);
			return ApiControl.ApiFilter2(api, (ApiCashpointGooglepurchase res) => {
				ApiControl.ApiHandle(res, onComplete, onError, 0);
			});
		}

		/// <summary>
		/// Sends an error log with no completion handler. A failed upload is itself reported
		/// through OnError and the onError event.
		/// </summary>
		public static IEnumerator CashpointErrorlog(string errorLog)
		{
			var api = new ApiCashpointErrorlog(errorLog);
			return ApiControl.ApiFilter2(api, (ApiCashpointErrorlog res) => {
				ApiControl.ApiHandle<ApiCashpointErrorlog>(res, null, 0);
			});
		}

		public static IEnumerator MultiEventStagelist(System.Action<ApiRpcStagelist> onComplete = null)
		{
			var api = new ApiRpcStagelist();
			return ApiControl.ApiFilter2(api, (ApiRpcStagelist res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator MultiRoomSearch(string roomName, System.Action<ApiRpcSearch> onComplete)
		{
			// onComplete has no default here, unlike most list and search methods.
			var api = new ApiRpcSearch().SetRequest(roomName);
			return ApiControl.ApiFilter2(api, (ApiRpcSearch res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator MultiRoomCreate(uint eventId, uint stageId, int deckId, int teamId, System.Action<ApiRpcMultiinfo> onComplete = null, System.Action<ApiRpcMultiinfo> onError = null)
		{
			// Create and join share ApiRpcMultiinfo. Creating passes a null room name with the
			// event and stage ids, and joining passes the room name with 0 for both ids.
			var api = new ApiRpcMultiinfo().SetRequest(null, eventId, stageId, deckId, teamId);
			return ApiControl.ApiFilter2(api, (ApiRpcMultiinfo res) => {
				ApiControl.ApiHandle(res, onComplete, onError, 0);
			});
		}

		public static IEnumerator MultiRoomJoin(string roomName, int deckId, int teamId, System.Action<ApiRpcMultiinfo> onComplete = null, System.Action<ApiRpcMultiinfo> onError = null)
		{
			var api = new ApiRpcMultiinfo().SetRequest(roomName, 0, 0, deckId, teamId);
			return ApiControl.ApiFilter2(api, (ApiRpcMultiinfo res) => {
				// Join treats results 0 and 1 as success, so onComplete must check Result to tell
				// them apart.
				ApiControl.ApiHandle(res, onComplete, onError, 0, 1);
			});
		}

		public static IEnumerator MultiRandomMatching(uint eventId, uint stageId, int deckId, int teamId, System.Action<ApiRpcRandommatch> onComplete = null, System.Action<ApiRpcRandommatch> onError = null)
		{
			var api = new ApiRpcRandommatch().SetRequest(eventId, stageId, deckId, teamId);
			return ApiControl.ApiFilter2(api, (ApiRpcRandommatch res) => {
				// Random matching also accepts 0 and 1, and onComplete receives both.
				ApiControl.ApiHandle(res, onComplete, onError, 0, 1);
			});
		}

		public static IEnumerator MultiInvite(string message, string room_name, System.Action<ApiChatMultiinvite> onComplete = null, System.Action<ApiChatMultiinvite> onError = null)
		{
			// The message and room name go to the constructor; a refused invite reaches onError.
			var api = new ApiChatMultiinvite(message, room_name);
			return ApiControl.ApiFilter2(api, (ApiChatMultiinvite res) => {
				ApiControl.ApiHandle(res, onComplete, onError, 0);
			});
		}

		public static IEnumerator PvPInfo(System.Action<ApiPvpInfo> onComplete = null)
		{
			var api = new ApiPvpInfo();
			return ApiControl.ApiFilter2(api, (ApiPvpInfo res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator PvPRanking(long last_update_time, System.Action<ApiPvpRanking> onComplete = null)
		{
			// last_update_time is sent as given.
			var api = new ApiPvpRanking().SetRequest(last_update_time);
			return ApiControl.ApiFilter2(api, (ApiPvpRanking res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator PvPMatchinglist(System.Action<ApiPvpMatchinglist> onComplete = null)
		{
			var api = new ApiPvpMatchinglist();
			return ApiControl.ApiFilter2(api, (ApiPvpMatchinglist res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator PvpVsinfo(long vs_user_profile_id, int deck_id, System.Action<ApiPvpVsinfo> onComplete = null)
		{
			// Sets the mode to PvP and clears ResultData at call time, as BattleStart does for
			// single battles.
			ApiControl.SetBattleMode(Tiger.Common.GameStatus.BattleMode.PvP);
			ResultData.current.Clear();
			var api = new ApiPvpVsinfo(vs_user_profile_id, deck_id);
			return ApiControl.ApiFilter2(api, (ApiPvpVsinfo res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator PvPFinish(int battle_result, System.Action<ApiPvpFinish> onComplete = null)
		{
			// battle_result is sent as an integer; only result 0 counts as success.
			var api = new ApiPvpFinish().SetRequest(battle_result);
			return ApiControl.ApiFilter2(api, (ApiPvpFinish res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator PvPTicketRecovery(int consume_type, System.Action<ApiPvpFillticket> onComplete = null)
		{
			// consume_type is a raw int here, whereas UserStaminaRecover takes an enum and casts
			// it.
			var api = new ApiPvpFillticket().SetRequest(consume_type);
			return ApiControl.ApiFilter2(api, (ApiPvpFillticket res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator RaidList(System.Action<ApiRaidList> onComplete = null)
		{
			var api = new ApiRaidList();
			return ApiControl.ApiFilter2(api, (ApiRaidList res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator RaidInformation(long raid_id, System.Action<ApiRaidInformation> onComplete = null)
		{
			// Information, support request, recovery, reward and lose check each identify the raid
			// by raid_id.
			var api = new ApiRaidInformation().SetRequest(raid_id);
			return ApiControl.ApiFilter2(api, (ApiRaidInformation res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator RaidSupportrequest(long raid_id, int type, System.Action<ApiRaidSupportrequest> onComplete = null)
		{
			var api = new ApiRaidSupportrequest().SetRequest(raid_id, type);
			return ApiControl.ApiFilter2(api, (ApiRaidSupportrequest res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator RaidRecover(long raid_id, bool allRecover, System.Action<ApiRaidRecover> onComplete = null)
		{
			var api = new ApiRaidRecover().SetRequest(raid_id, allRecover);
			return ApiControl.ApiFilter2(api, (ApiRaidRecover res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// Declared as an iterator with yield return, unlike most methods here. SetBattleMode, the
		/// identifier reads and ResultData.Clear run only when the returned enumerator is first
		/// advanced, not at call time. The inner ApiFilter2 enumerator is yielded, so Unity runs it
		/// as a nested coroutine and this one ends after it.
		/// </summary>
		public static IEnumerator RaidStart(long raid_id, int deck_id, System.Action<ApiRaidStart> onComplete = null)
		{
			ApiControl.SetBattleMode(Tiger.Common.GameStatus.BattleMode.Raid);
			string device_id = string.Empty;
			string ad_id = string.Empty;
			string country_code = string.Empty;
			string currency_code = string.Empty;
			device_id = Tiger.Common.SystemIdentifer.ANDROID_ID;
			ad_id = Tiger.Common.SystemIdentifer.ADID;
			country_code = Tiger.Common.SystemIdentifer.COUNTRY_CODE;
			currency_code = Tiger.Common.StoreManager.Instance.GetCurrencyCode();
			ResultData.current.Clear();
			var api = new ApiRaidStart().SetRequest(raid_id, device_id, ad_id, country_code, currency_code, deck_id);
			yield return ApiControl.ApiFilter2(api, (ApiRaidStart res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// Also an iterator, so the identifier reads happen when the coroutine first runs. Results
		/// 0, 1 and 2 all count as success, and survival_teams and retire are sent as given.
		/// </summary>
		public static IEnumerator RaidFinish(long raid_id, int damage, int[] survival_teams, bool retire, System.Action<ApiRaidFinish> onComplete = null, System.Action<ApiRaidFinish> onError = null)
		{
			string device_id = string.Empty;
			string ad_id = string.Empty;
			string country_code = string.Empty;
			string currency_code = string.Empty;
			device_id = Tiger.Common.SystemIdentifer.ANDROID_ID;
			ad_id = Tiger.Common.SystemIdentifer.ADID;
			country_code = Tiger.Common.SystemIdentifer.COUNTRY_CODE;
			currency_code = Tiger.Common.StoreManager.Instance.GetCurrencyCode();
			var api = new ApiRaidFinish().SetRequest(raid_id, damage, device_id, ad_id, country_code, currency_code, survival_teams, retire);
			yield return ApiControl.ApiFilter2(api, (ApiRaidFinish res) => {
				ApiControl.ApiHandle(res, onComplete, onError, 0, 1, 2);
			});
		}

		public static IEnumerator RaidReward(long raid_id, System.Action<ApiRaidReward> onComplete = null)
		{
			var api = new ApiRaidReward().SetRequest(raid_id);
			return ApiControl.ApiFilter2(api, (ApiRaidReward res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator RaidChecklose(long raid_id, System.Action<ApiRaidChecklose> onComplete = null)
		{
			var api = new ApiRaidChecklose().SetRequest(raid_id);
			return ApiControl.ApiFilter2(api, (ApiRaidChecklose res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator SocialIdissue(System.Action<ApiSocialIdissue> onComplete = null)
		{
			var api = new ApiSocialIdissue();
			return ApiControl.ApiFilter2(api, (ApiSocialIdissue res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator SocialIddecision(string password, System.Action<ApiSocialIddecision> onComplete = null)
		{
			// The password is forwarded as given.
			var api = new ApiSocialIddecision().SetRequest(password);
			return ApiControl.ApiFilter2(api, (ApiSocialIddecision res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// A null uuid becomes an empty string before sending; password and inheritance_id are left
		/// as they are. Accepted results come from okCode, as in ClubRegister.
		/// </summary>
		public static IEnumerator SocialConfirm(string uuid, string password, string inheritance_id, int service_id, System.Action<ApiSocialConfirm> onComplete = null, params int[] okCode)
		{
			uuid = uuid ?? string.Empty;
			var api = new ApiSocialConfirm().SetRequest(uuid, password, inheritance_id, service_id);
			return ApiControl.ApiFilter2(api, (ApiSocialConfirm res) => {
				ApiControl.ApiHandle(res, onComplete, okCode);
			});
		}

		public static IEnumerator SocialSnscooperation(long service_id, string sns_user_id, bool is_forced_update, System.Action<ApiSocialSnscooperation> onComplete = null)
		{
			// The service id, social user id and forced-update flag go to the constructor.
			var api = new ApiSocialSnscooperation(service_id, sns_user_id, is_forced_update);
			return ApiControl.ApiFilter2(api, (ApiSocialSnscooperation res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// Gathers the same device fields as UserCreate, plus the current and new uuids. Only
		/// current_uuid is changed to empty when null.
		/// </summary>
		public static IEnumerator SocialInheritanceid(string current_uuid, string new_uuid, string password, string inheritance_id, int service_id, System.Action<ApiSocialInheritanceid> onComplete = null)
		{
			string device_id = string.Empty;
			string ad_id = string.Empty;
			string country_code = string.Empty;
			string currency_code = string.Empty;
			string device_model = SystemInfo.deviceModel;
			string device_info = SystemInfo.operatingSystem;
			device_id = Tiger.Common.SystemIdentifer.ANDROID_ID;
			ad_id = Tiger.Common.SystemIdentifer.ADID;
			country_code = Tiger.Common.SystemIdentifer.COUNTRY_CODE;
			currency_code = Tiger.Common.StoreManager.Instance.GetCurrencyCode();
			current_uuid = current_uuid ?? string.Empty;
			// SetRequest receives new_uuid first and current_uuid last, an order unlike this
			// method's own parameters.
			var api = new ApiSocialInheritanceid().SetRequest(new_uuid, password, inheritance_id, service_id, device_id, ad_id, country_code, currency_code, device_model, device_info, current_uuid);
			return ApiControl.ApiFilter2(api, (ApiSocialInheritanceid res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator TutorialGashalist(System.Action<ApiTutorialGashalist> onComplete = null)
		{
			var api = new ApiTutorialGashalist();
			return ApiControl.ApiFilter2(api, (ApiTutorialGashalist res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator TutorialGashadraw(System.Action<ApiTutorialGashadraw> onComplete = null)
		{
			var api = new ApiTutorialGashadraw();
			return ApiControl.ApiFilter2(api, (ApiTutorialGashadraw res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator TutorialGashabind(uint cardId, System.Action<ApiTutorialGashabind> onComplete = null)
		{
			// Only the card id is sent to bind the tutorial draw.
			var api = new ApiTutorialGashabind().SetRequest(cardId);
			return ApiControl.ApiFilter2(api, (ApiTutorialGashabind res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator TutorialInformation(System.Action<ApiTutorialInformation> onComplete = null)
		{
			var api = new ApiTutorialInformation();
			return ApiControl.ApiFilter2(api, (ApiTutorialInformation res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator TutorialStageStart(System.Action<ApiTutorialStagestart> onComplete = null)
		{
			var api = new ApiTutorialStagestart();
			return ApiControl.ApiFilter2(api, (ApiTutorialStagestart res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		public static IEnumerator TutorialStageFinish(System.Action<ApiTutorialStagefinish> onComplete = null)
		{
			var api = new ApiTutorialStagefinish();
			return ApiControl.ApiFilter2(api, (ApiTutorialStagefinish res) => {
				ApiControl.ApiHandle(res, onComplete, 0);
			});
		}

		/// <summary>
		/// Takes an optional onError so tutorial screens can handle a refused finish themselves.
		/// </summary>
		public static IEnumerator FeatureTutorialFinish(uint uid, System.Action<ApiTutorialSet> onComplete = null, System.Action<ApiTutorialSet> onError = null)
		{
			var api = new ApiTutorialSet().SetRequest(uid);
			return ApiControl.ApiFilter2(api, (ApiTutorialSet res) => {
				ApiControl.ApiHandle(res, onComplete, onError, 0);
			});
		}
	}
}
