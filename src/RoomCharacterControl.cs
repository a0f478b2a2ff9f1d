/*
 * Drives a room character's model loading and the placement of its header. At start, once the game
 * is no longer loading, it sets header distances from the first active camera. Body or hair swaps
 * run as one coroutine at a time, tracked by requestLoad. Each swap waits for its part to load,
 * then reloads and re-creates the model. Re-creating the model runs the base creation, then fits
 * the body and head animator override controllers one after another, and finally turns off
 * DynamicBone components on the hair. StopLoad cancels the base creation and the controller load
 * along with the inherited loads.
 */
using UnityEngine;
using AssetBundles;
using System.Collections;
using UniRx;
using Tiger.OutGame;

public class RoomCharacterControl : CharacterControl
{
	/// <summary>
	/// Subscription for the base model-creation coroutine; its completion callback clears it, and
	/// OnLoadModelCreate polls it for null.
	/// </summary>
	protected System.IDisposable baseLoadModelCreate = null;
	/// <summary>
	/// Subscription for the current animator controller load; body and head loads share this one
	/// field, so they must run one after another.
	/// </summary>
	protected System.IDisposable animatorControllerLoad = null;

	[Header("ヘッダー位置調整")]
	public bool headerOffset = true;

	protected virtual void Start()
	{
		OnStart();
	}

	protected void OnStart()
	{
		// With headerOffset off, the header distances are never set.
		if (!headerOffset)
		{
			return;
		}

		UniRx.Observable
			.FromCoroutine(_ => StartCoroutine())
			.Subscribe()
			.AddTo(this);
	}

	#region Header Setting
	static float HEADER_DISTANCE_OFFSET = 0.001f;
	static float BG_DISTANCE = 100f;
	
	private IEnumerator StartCoroutine()
	{
		// Waits for GameControl to finish loading, so the camera lookup sees the cameras that are
		// active once loading ends.
		while (GameControl.IsLoading())
		{
			yield return null;
		}

		//Cameraの取得.
		var cameraBuff = System.Array.Find(Camera.allCameras, a => a.isActiveAndEnabled);
		if (cameraBuff != null)
		{
			// The header goes just in front of the near clip plane (near plane plus 0.001), with
			// 100 as the background distance.
			HeaderControl.SetDistance(cameraBuff, cameraBuff.nearClipPlane + HEADER_DISTANCE_OFFSET, BG_DISTANCE);
		}
	}
	#endregion

	#region LoadModel Custom Method
	/// <summary>
	/// ボディ差し替え用.
	/// </summary>
	/// <param name="costumeBodyTableId">差し替えるボディView用teibleId.</param>
	public void RequestLoadBody(uint costumeBodyTableId)
	{
		// A swap that is already running makes this call return without doing anything; the
		// request is dropped, not queued.
		if (requestLoad != null) { return; }

		requestLoad = UniRx.Observable
			.FromCoroutine(_ => LoadBody(costumeBodyTableId))
			.Subscribe(_ => requestLoad = null)
			.AddTo(this);
	}

	/// <summary>
	/// ヘア差し替え用.
	/// </summary>
	/// <param name="costumeHairTableId">差し替えるヘアView用teibleId.</param>
	public void RequestLoadHair(uint costumeHairTableId)
	{
		// Shares requestLoad with RequestLoadBody, so only one body or hair swap can run at a
		// time.
		if (requestLoad != null) { return; }

		requestLoad = UniRx.Observable
			.FromCoroutine(_ => LoadHair(costumeHairTableId))
			.Subscribe(_ => requestLoad = null)
			.AddTo(this);
	}

	private IEnumerator LoadBody(uint costumeBodyTableId)
	{
		LoadAsyncBody(costumeBodyTableId);

		while (!IsLoadEndBody())
		{
			yield return null;
		}

		// After the part has loaded, the steps run in this order: finish the model load, reload,
		// re-create the model and fit its controllers, show the meshes, then signal the end of
		// loading.
		OnLoadModelEnd();

		//リロード.
		Reload();
		yield return StartCoroutine(OnLoadModelCreate());

		// Meshes are shown only after OnLoadModelCreate has fitted the controllers.
		SetMeshRendererActive(true);

		OnLoadEnd();
	}

	private IEnumerator LoadHair(uint costumeHairTableId)
	{
		LoadAsyncHair(costumeHairTableId);

		while (!IsLoadEndHair())
		{
			yield return null;
		}

		// Follows the same order as LoadBody; only the part that is loaded differs.
		OnLoadModelEnd();

		//リロード.
		Reload();
		yield return StartCoroutine(OnLoadModelCreate());

		SetMeshRendererActive(true);

		OnLoadEnd();
	}
	#endregion

	#region Virtual Override Method
	protected override IEnumerator OnLoadModelCreate()
	{
		//前置キャンセル.
		StopLoadFunc(ref baseLoadModelCreate);

		baseLoadModelCreate = Observable
			.FromCoroutine(_ => base.OnLoadModelCreate())
			.Subscribe(_ => baseLoadModelCreate = null)
			.AddTo(this);

		// Polls until the completion callback has cleared the field, which turns the base
		// coroutine into a wait inside this coroutine.
		while (baseLoadModelCreate != null)
		{
			yield return null;
		}

		//AnimatorOverrideController
		LoadAnimatorOverrideController(bodyObject, GetBodyAnimatorControllerResId(), 17000u);
		// Waits here before the head load begins; starting the head load earlier would pass the
		// body's subscription to StopLoadFunc.
		while (animatorControllerLoad != null)
		{
			yield return null;
		}

		LoadAnimatorOverrideController(headObject, GetHeadAnimatorControllerResId(), 18000u);
		while (animatorControllerLoad != null)
		{
			yield return null;
		}

		//DynamicBone描画を停止
		var dynamicBoneBuff = hairObject != null ? hairObject.GetComponentsInChildren<DynamicBone>() : null;
		// If hairObject is null, dynamicBoneBuff is null and this step is skipped.
		if (!dynamicBoneBuff.IsNullOrEmpty())
		{
			for (int j = 0; j < dynamicBoneBuff.Length; j++)
			{
				if (dynamicBoneBuff[j] == null)
				{
					continue;
				}

				dynamicBoneBuff[j].enabled = false;
			}
		}
	}

	protected void LoadAnimatorOverrideController(GameObject targetObj, uint resId, uint baseResId)
	{
		StopLoadFunc(ref animatorControllerLoad);

		// The whole block is skipped only when resId is 0 and targetObj is null at the same time.
		if (resId != 0 || targetObj != null)
		{
			bool completed = false;
			animatorControllerLoad = Observable
				.FromCoroutine(_ => LoadAsyncAnimatorOverrideController(resId, baseResId, targetObj))
				.Subscribe(_ => { completed = true; animatorControllerLoad = null; })
				.AddTo(this);
			// If the completion callback already ran inside Subscribe, the assignment above has
			// overwritten its null; this clears the field again so the wait loops in
			// OnLoadModelCreate can end.
			if (completed)
			{
				animatorControllerLoad = null;
			}
		}
	}


	public override void StopLoad()
	{
		base.StopLoad();
		StopLoadFunc(ref baseLoadModelCreate);
		StopLoadFunc(ref animatorControllerLoad);
	}
	#endregion

	#region Animator Controller Methods
	protected IEnumerator LoadAsyncAnimatorOverrideController(uint resId, uint baseResId, GameObject target)
	{
		// Nothing is loaded unless resId is non-zero and the target has an Animator.
		if (resId != 0u)
		{
			var animator = target != null ? target.GetComponent<Animator>() : null;
			if (animator != null)
			{
				AssetBundles.LoadAssetOperation ab = LoadAssetAsync(resId, typeof(AnimatorOverrideController));
				if (ab != null)
				{
					yield return new WaitUntil(ab.IsDone);

					var controller = ab.GetAsset<AnimatorOverrideController>();
					if (controller == null)
					{
						GetAssetErrorLog(resId);
					}
					else if (animator != null)
					{
						// The override's base controller is filled in before the override is
						// assigned to the animator.
						yield return LoadBaseAnimatorController(baseResId, controller);

						animator.runtimeAnimatorController = controller;
					}
				}
			}
		}
	}
	
	private IEnumerator LoadBaseAnimatorController(uint baseResId, AnimatorOverrideController controller)
	{
		// Waits one frame before checking the controller.
		yield return null;

		// The base resource is loaded only when the override has no runtimeAnimatorController yet;
		// an existing one is kept.
		if (controller && controller.runtimeAnimatorController == null)
		{
			AssetBundles.LoadAssetOperation baseControllerAb = LoadAssetAsync(baseResId, typeof(RuntimeAnimatorController));
			if (baseControllerAb != null)
			{
				yield return new WaitUntil(baseControllerAb.IsDone);

				var baseController = baseControllerAb.GetAsset<RuntimeAnimatorController>();
				if (baseController == null)
				{
					GetAssetErrorLog(baseResId);
				}
				else if (controller != null)
				{
					controller.runtimeAnimatorController = baseController;
				}
			}
		}
	}

	protected AssetBundles.LoadAssetOperation LoadAssetAsync(uint resId, System.Type type)
	{
		var ab = AssetBundles.AssetBundleManager.LoadAssetAsync(resId, type);
		if (ab == null)
		{
			var fileName = DBaccessor.DB.Instance.ResourceFiles.get_assetBundleName(resId);
		}

		return ab;
	}

	protected void GetAssetErrorLog(uint resId)
	{
		var fileName = DBaccessor.DB.Instance.ResourceFiles.get_fileName(resId);
	}

	/// <summary>
	/// 存在するか.
	/// </summary>
	/// <returns><c>true</c>, if exist runtime animator controller was pre determinationed, <c>false</c> otherwise.</returns>
	/// <param name="target">Target.</param>
	private bool IsExistRuntimeAnimatorController(GameObject target)
	{
		// Returns true only when the target exists, has an Animator, and that Animator has a
		// controller assigned.
		var animator = target != null ? target.GetComponent<Animator>() : null;
		if (animator != null && animator.runtimeAnimatorController != null)
		{
			return true;
		}

		return false;
	}
	#endregion

	#region BodyController
	protected virtual uint GetBodyAnimatorControllerResId()
	{
		// Looks up the body override controller resource for currentCharaId; a result of 0 makes
		// LoadAsyncAnimatorOverrideController load nothing.
		return DBaccessor.DB.Instance.CharacterInfo.override_body_animator_controller(currentCharaId);
	}
	#endregion

	#region HeadController
	protected virtual uint GetHeadAnimatorControllerResId()
	{
		return DBaccessor.DB.Instance.CharacterInfo.override_head_animator_controller(currentCharaId);
	}
	#endregion
}
