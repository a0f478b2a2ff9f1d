/*
 * Runs a photo screen that shows a device camera feed behind a loaded character, takes screenshots
 * and plays character actions on short taps. Start wires the buttons and starts
 * SetupPhotographyControl. That coroutine loads data, asks for camera and storage permissions,
 * loads the character and then sets setup, which LateUpdate and OnPhotograph wait for. Camera
 * switching and photographing run as coroutines kept in changeCameraFunc and photographFunc.
 * Update watches touches every frame to find single short taps on the character area.
 */
namespace Tiger.OutGame
{
	using System.Collections;
	using System.Collections.Generic;
	using DBaccessor;
	using UnityEngine;
	using brivovio;
	using Sound;
	using Message;
	using Tiger.Common;

	public class PhotographyControl : MonoBehaviour
	{
		/// <summary>
		/// Static, so it must be set before this scene's setup coroutine passes it to
		/// chara.SetCharacter.
		/// </summary>
		public static uint charaId = 0;

		[SerializeField]
		private Camera mainCamera;

		[Space]
		[SerializeField]
		private brivovio.TBCameraImage cameraImage;
		[SerializeField]
		private UnityEngine.UI.Image bgImage;

		[Space]
		[SerializeField]
		private CaptureScreenShot captureScreenShot;

		[Space]
		[SerializeField]
		private RoomCharacterControl chara;
		[SerializeField]
		private RectTransform charaTouchArea;
		[SerializeField]
		private float charaTouchEffectiveTime = 0.2f;

		[Space]
		[SerializeField]
		private PhotographyCameraControl cameraControl;

		[Space]
		[SerializeField]
		private ButtonAdapter[] directionButton;
		[SerializeField]
		private ButtonAdapter[] changeCameraButton;
		[SerializeField]
		private ButtonAdapter[] photographButton;

		[Space]
		[SerializeField]
		private GameObject[] horizontalObj;
		[SerializeField]
		private GameObject[] verticalObj;

		[Space]
		[SerializeField]
		private GameObject[] shootObj;
		[SerializeField]
		private GameObject[] notShootObj;

		[Space]
		[SerializeField]
		private ButtonAdapter backButton;
		[SerializeField]
		private ButtonAdapter homeButton;

		/// <summary>
		/// Toggled by OnDirectionSwitch. It picks which of horizontalObj or verticalObj is shown
		/// and adds a 90 degree roll to the background in LateUpdate.
		/// </summary>
		bool verticalMode = false;
		/// <summary>
		/// Stays false until the character has finished loading in SetupPhotographyControl.
		/// LateUpdate and OnPhotograph do nothing until then.
		/// </summary>
		bool setup = false;
		/// <summary>
		/// Non-null while ChangeCamera runs, so OnChangeCamera ignores taps that come in the
		/// meantime.
		/// </summary>
		Coroutine changeCameraFunc = null;
		/// <summary>
		/// While this is set, direction switching is blocked. A new photograph request stops this
		/// coroutine and replaces it.
		/// </summary>
		Coroutine photographFunc = null;

		/// <summary>
		/// The camera result gates the live feed and the camera-switch buttons; the storage result
		/// gates taking a photo.
		/// </summary>
		bool rermissionsCamera = false;
		bool rermissionsStorage = false;

		Vector2 touchPos = new Vector2();
		/// <summary>
		/// Touch count from the previous frame, compared in UpdateCharaTouch to detect a release.
		/// </summary>
		int touchCountBuff = 0;
		float touchTimeCount = 0;
		/// <summary>
		/// Starts at -1, so the first tap plays action index 0.
		/// </summary>
		int charaTouchActionIndex = -1;
		/// <summary>
		/// Set before each permission request and cleared by OnApplicationFocus, so setup waits
		/// until the app regains focus after the system dialog.
		/// </summary>
		bool requestPermission = false;

		void Start()
		{
			SetButton(directionButton, OnDirectionSwitch);
			SetButton(photographButton, OnPhotograph);

			if (backButton) {
				backButton.onClick.AddListener(() => {
					if (GameControl.IsBlocked(gameObject)) {
						return;
					}
					GameControl.GotoScene("MemberDetail", true, true, true,
						HeaderControl.StaminaType.Stamina, 10005, 15099, true, 0.1f, 20.0f, null);
				});
			}

			if (homeButton) {
				homeButton.onClick.AddListener(() => {
					if (GameControl.IsBlocked(gameObject)) {
						return;
					}
					GameControl.GotoScene("Home", true, false, false,
						HeaderControl.StaminaType.Stamina, 1, 0, true, 15.0f, 100.0f, null);
				});
			}

			if (bgImage != null) {
				bgImage.color = Color.black;
			}

			StartCoroutine(SetupPhotographyControl());

			HeaderControl.ClearState();
			// The header back action blocks this object first, so the button listeners ignore any
			// taps while the scene changes.
			HeaderControl.PushState(() => {
				GameControl.SetBlockObject(gameObject);
				GameControl.GotoScene("MemberDetail", true, true, true,
					HeaderControl.StaminaType.Stamina, 10005, 15099, true, 0.1f, 20.0f, null);
			});
		}

		void Update()
		{
			UpdateCharaTouch();
		}

		void LateUpdate()
		{
			if (!setup || bgImage == null) {
				return;
			}

			bool isInCamera = IsInCamera();

			// Front-facing cameras get a 180 degree Y turn to mirror the image. The Z angle
			// follows the texture's videoRotationAngle.
			bgImage.transform.rotation = Quaternion.Euler(0, (isInCamera ? 180.0f : 0.0f), GetSetRotationZ());

			if (verticalMode) {
				// Example: with a back camera at 90 degrees, Z becomes 90 and the -90 roll brings
				// it back to 0.
				bgImage.transform.Rotate(0, 0, (isInCamera ? 90.0f : -90.0f));
			}
		}

		bool IsInCamera()
		{
			if (cameraImage == null)
				return false;
			if (WebCamTexture.devices.IsNullOrEmpty())
				return false;
			// The camera is front-facing when the device at cameraImage.CameraIndex reports it.
			return WebCamTexture.devices[cameraImage.CameraIndex].isFrontFacing;
		}

		float GetSetRotationZ()
		{
			if (cameraImage != null && cameraImage.Texture != null) {
				return cameraImage.Texture.videoRotationAngle;
			} else {
				return 0.0f;
			}
		}

		void OnDestroy()
		{
			// Turns the tap effect back on in case the object is destroyed in the middle of a
			// capture that had hidden it.
			SetTapEffectDisplay(true);
		}

		IEnumerator SetupPhotographyControl()
		{
			setup = false;

			yield return PlayerStatus.current.LoadData();

			while (GameControl.IsLoading()) {
				yield return null;
			}

			Input.multiTouchEnabled = true;
			HeaderControl.SetDistance(mainCamera, 0.1f, 100.0f);

			if (captureScreenShot != null) {
				// Waits one frame before the permission checks.
				yield return null;

				// 権限ダイアログ表示
				rermissionsCamera = !captureScreenShot.IsPermissionsNotDeterminedCamera();
				// A request is made only when the permission is still undetermined. The actual
				// grant is read again afterwards, whichever way the dialog went.
				if (!rermissionsCamera) {
					captureScreenShot.RequestPermissionCamera();
					requestPermission = true;
					while (requestPermission) {
						yield return null;
					}
				}
				rermissionsCamera = captureScreenShot.IsPermissionsCamera();

				rermissionsStorage = !captureScreenShot.IsPermissionsNotDeterminedStorage();
				if (!rermissionsStorage) {
					captureScreenShot.RequestPermissionStorage();
					requestPermission = true;
					while (requestPermission) {
						yield return null;
					}
				}
				rermissionsStorage = captureScreenShot.IsPermissionsStorage();

				// Builds one alert that lists each missing permission on its own line.
				if (!rermissionsCamera || !rermissionsStorage) {
					string message = GetMessage(10030) + "\n";

					if (!rermissionsCamera) {
						message += GetMessage(10031) + "\n";
					}
					if (!rermissionsStorage) {
						message += GetMessage(10032);
					}

					HeaderControl.ShowAlertDialog(message, GetMessage(10029), "OK", null);
				}
			}

			yield return PlayerStatus.current.LoadData();

			if (chara != null) {
				chara.SetCharacter(charaId);
				// Polls every frame until the character has loaded.
				while (!chara.IsLoadEnd()) {
					yield return null;
				}
				chara.SetDynamicBoneEnabled(false);
			}

			setup = true;

			// Without camera permission the background stays black and the camera-switch buttons
			// never get a listener.
			if (rermissionsCamera) {
				if (bgImage != null) {
					bgImage.color = Color.white;
					bgImage.sprite = null;
				}

				if (cameraImage != null) {
					cameraImage.Play();
				}

				SetButton(changeCameraButton, OnChangeCamera);
			}
		}

		void OnApplicationFocus(bool focus)
		{
			if (focus) {
				requestPermission = false;
			}
		}

		void OnChangeCamera()
		{
			// Switching needs at least two camera devices.
			if (!rermissionsCamera || cameraImage == null || bgImage == null || changeCameraFunc != null ||
				WebCamTexture.devices.IsNullOrEmpty() || WebCamTexture.devices.Length < 2) {
				return;
			}

			changeCameraFunc = StartCoroutine(ChangeCamera());
		}

		IEnumerator ChangeCamera()
		{
			// Moves to the next device and wraps around. Example: with 2 devices, index 1 becomes
			// 2, which resets to 0.
			int chameraIndex = cameraImage.CameraIndex + 1;
			if (chameraIndex >= WebCamTexture.devices.Length) {
				chameraIndex = 0;
			}

			// Detaches the texture and shows black for one frame before restoring the material and
			// playing the new camera.
			Material material = bgImage.material;
			if (material != null) {
				material.mainTexture = null;
			}
			bgImage.material = null;
			bgImage.color = Color.black;

			yield return null;

			bgImage.material = material;
			bgImage.color = Color.white;

			cameraImage.CameraIndex = chameraIndex;
			cameraImage.Play();
			changeCameraFunc = null;
		}

		void OnDirectionSwitch()
		{
			if (photographFunc != null) {
				return;
			}

			verticalMode = !verticalMode;
			DirectionObjDisplay();

			if (cameraControl != null) {
				cameraControl.DirectionSwitch(verticalMode);
			}

			if (bgImage != null) {
				// In vertical mode the roll is reset to 0. Once setup is true, LateUpdate
				// overwrites this rotation every frame.
				TBtransform.SetRotationZ(bgImage.transform, verticalMode ? 0 : GetSetRotationZ());
			}
		}

		void DirectionObjDisplay()
		{
			SetObjActive(horizontalObj, !verticalMode);
			SetObjActive(verticalObj, verticalMode);
		}

		void OnPhotograph()
		{
			if (!setup) {
				return;
			}

			if (photographFunc != null) {
				StopCoroutine(photographFunc);
				photographFunc = null;
			}

			photographFunc = StartCoroutine(Photograph());
		}

		/// <summary>
		/// Without storage permission it only shows an alert. Otherwise it hides the tap effect,
		/// shows the shoot UI and waits for the end of the frame so that this layout is the one
		/// captured.
		/// </summary>
		IEnumerator Photograph()
		{
			if (!rermissionsStorage) {
				HeaderControl.ShowAlertDialog(GetMessage(10033), null, "OK", null);
			}
			else if (!captureScreenShot.playing) {
				SetTapEffectDisplay(false);
				SetObjActive(shootObj, true);
				SetObjActive(notShootObj, false);

				yield return new WaitForEndOfFrame();

				if (captureScreenShot != null) {
					captureScreenShot.ScreenShot();

					// Polls the capture until it has finished, then restores the normal UI and the
					// orientation-specific objects.
					while (captureScreenShot.playing) {
						yield return null;
					}

				}

				SetTapEffectDisplay(true);
				SetObjActive(shootObj, false);
				SetObjActive(notShootObj, true);
				DirectionObjDisplay();
			}

			// Cleared on every path, so direction switching and new photographs are allowed again.
			photographFunc = null;
		}

		void SetTapEffectDisplay(bool displayFlag)
		{
			if (TapEffectControl.GlobalCanvasObject != null) {
				TapEffectControl.GlobalCanvasObject.SetActive(displayFlag);
			}
		}

		/// <summary>
		/// Skips null entries. Each call adds one more listener, so calling it twice on the same
		/// array would fire func twice.
		/// </summary>
		void SetButton(ButtonAdapter[] target, UnityEngine.Events.UnityAction func)
		{
			if (target.IsNullOrEmpty()) {
				return;
			}

			for (int i = 0; i < target.Length; i++) {
				if (target[i] == null) {
					continue;
				}

				target[i].onClick.AddListener(func);
			}
		}

		void SetObjActive(GameObject[] target, bool active)
		{
			if (target.IsNullOrEmpty()) {
				return;
			}

			for (int i = 0; i < target.Length; i++) {
				if (target[i] == null) {
					continue;
				}

				target[i].SetActive(active);
			}
		}

		string GetMessage(uint id)
		{
			// Id 0 means no message and gives null.
			if (id == 0) {
				return null;
			}

			return MessageManager.Instance.GetMessage(id);
		}

		#region CharaTouch

		void UpdateCharaTouch()
		{
			if (mainCamera == null || charaTouchArea == null || chara == null || chara.currentCharaId == 0 || !chara.IsLoadEnd()) {
				return;
			}

			// A tap counts only if exactly one finger was down on the last frame before release,
			// with the hold time still within charaTouchEffectiveTime. Example: with a limit of
			// 0.2, a 0.15s touch inside the area and not over UI plays an action.
			int touchCountOld = touchCountBuff;
			touchCountBuff = TBinput.GetTouchCount();

			if (touchCountBuff > 0) {
				// Once the time passes the limit, the touch stays invalid until every finger is
				// lifted.
				if (touchTimeCount > charaTouchEffectiveTime) {
					return;
				}
				touchTimeCount += Time.deltaTime;

				TBinput.GetTouchPosition(0, ref touchPos);
				if (touchCountBuff > 1 || !IsOnCharaTouchArea(touchPos) || IsOnUI(touchPos)) {
					// Adds more than the limit so that a second finger, a touch outside the area
					// or a touch over UI cancels the tap.
					touchTimeCount += (charaTouchEffectiveTime + 1.0f); // 無効カウント
				}
			}
			else {
				if (touchCountOld == 1 && touchTimeCount <= charaTouchEffectiveTime) {
					PlayCharaAction();
				}
				touchTimeCount = 0.0f;
			}
		}

		/// <summary>
		/// UI上か判定
		/// </summary>
		bool IsOnUI(Vector2 pos)
		{
			if (mainCamera == null) {
				return false;
			}

			if (UnityEngine.EventSystems.EventSystem.current != null) {
				var eventData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
				eventData.position = pos;

				var resultList = new List<UnityEngine.EventSystems.RaycastResult>();
				UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventData, resultList);

				// Any raycast hit other than the touch area itself counts as UI.
				if (charaTouchArea != null && resultList.Count > 0) {
					for (int i = 0; i < resultList.Count; i++) {
						if (charaTouchArea.gameObject == resultList[i].gameObject) {
							continue;
						}
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// くりっく領域
		/// </summary>
		bool IsOnCharaTouchArea(Vector2 pos)
		{
			if (mainCamera == null || charaTouchArea == null) {
				return false;
			}

			Vector3[] worldConers = new Vector3[4];
			charaTouchArea.GetWorldCorners(worldConers);

			// Corners 0 and 2 are opposite corners. They are sorted so the containment test holds
			// even if the projection swaps their order.
			Vector2 screenMin = mainCamera.WorldToScreenPoint(worldConers[0]);
			Vector2 screenMax = mainCamera.WorldToScreenPoint(worldConers[2]);
			LargeSort(ref screenMin.x, ref screenMax.x);
			LargeSort(ref screenMin.y, ref screenMax.y);

			if (screenMin.x <= pos.x && pos.x <= screenMax.x &&
				screenMin.y <= pos.y && pos.y <= screenMax.y) {
				return true;
			}
			return false;
		}

		void LargeSort(ref float small, ref float large)
		{
			// Orders the two values. Example: small 5 and large 2 become 2 and 5.
			Vector2 sort = new Vector2((small < large) ? small : large, (small > large) ? small : large);
			small = sort.x;
			large = sort.y;
		}

		void PlayCharaAction()
		{
			if (chara == null || chara.currentCharaId == 0 || !chara.IsLoadEnd()) {
				return;
			}

			chara.ResetAnimeAll();

			// Actions cycle through 0, 1 and 2. The fourth tap only resets the animation, and the
			// next tap starts again at 0.
			charaTouchActionIndex++;
			if (charaTouchActionIndex >= 3) {
				charaTouchActionIndex = -1;
				return;
			}

			string actionName = DB.Instance.CharacterInfo.get_photography_action(chara.currentCharaId, charaTouchActionIndex);
			// A missing action name also restarts the cycle, so the next tap tries index 0.
			if (actionName.IsNullOrEmpty()) {
				charaTouchActionIndex = -1;
				return;
			}

			chara.SetTriggerAll(actionName);
		}

		#endregion
	}
}
