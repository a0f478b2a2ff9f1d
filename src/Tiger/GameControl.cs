/*
 * Keeps one persistent controller that moves between scenes. It runs leave listeners that can veto
 * a move, optionally fades out, and loads the scene by coroutine. When the load finishes it sets
 * up the header, runs the callbacks and fades in. A shared _isLoading flag lets only one single or
 * additive load run at a time. A block object lets one UI element claim input until the next load
 * clears it. It also starts the asset bundle manager once, then switches sound to downloaded
 * assets.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UniRx;

namespace Tiger
{
	namespace OutGame
	{

public class GameControl : MonoBehaviour {
	/// <summary>
	/// Listeners get a cancel action; calling it stops the pending GotoScene.
	/// </summary>
	public class LeaveEvent : UnityEngine.Events.UnityEvent<System.Action> {};
	static GameControl _current;
	/// <summary>
	/// Reading this when no instance exists creates a new persistent GameObject with this
	/// component, so callers never get null.
	/// </summary>
	public static GameControl current
	{
		get
		{
			if (_current == null)
			{
				Debug.LogWarning("Create GameControl: " + _current);
				var go = new GameObject("GameControl");
				_current = go.AddComponent<GameControl>();
				DontDestroyOnLoad(go);
			}
			return _current;
		}
		set
		{
			_current = value;
		}
	}

	/// <summary>
	/// Set while LoadSceneSingle or LoadSceneAdditive is running; another load started during that
	/// time exits at once without loading.
	/// </summary>
	bool _isLoading = false;
	public static bool IsLoading()
	{
		return current._isLoading;
	}

	/// <summary>
	/// Only ever set to false in this class, by GotoSceneInternal through LoadingNow.
	/// </summary>
	public BoolReactiveProperty loadingNow = new BoolReactiveProperty();
	public LeaveEvent onLeave = new LeaveEvent();
	AssetBundles.AssetBundleManager ab;
	
	[SerializeField]
	GameObject _blockObject = null;
	public GameObject blockObject {
		get { return _blockObject; }
		private set {
			_blockObject = value;
		}
	}
	public static void SetBlockObject (GameObject block = null)
	{
		current.blockObject = block;
	}
	/// <summary>
	/// Returns true only when a different object already holds the block. Otherwise the caller
	/// takes the block and false is returned. If A holds it, IsBlocked(B) is true and A keeps it,
	/// while IsBlocked(A) is false. IsBlocked() with no argument clears an empty block.
	/// </summary>
	public static bool IsBlocked(GameObject block = null)
	{
		var result = current.blockObject != null && current.blockObject != block;
		if (result) {
			return true;
		}
		SetBlockObject (block);
		return false;
	}
	bool cancelLeave = false;

	public static bool LoadingNow {
		set {
			current.loadingNow.Value = value;
		}
	}
	void CancelOnLeave()
	{
		// Writes to the current instance, which FireOnLeave then reads through GotoScene.
		current.cancelLeave = true;
	}
	void FireOnLeave()
	{
		Debug.Log("FireOnLeave: " + onLeave.GetPersistentEventCount());
		// The flag is reset before the listeners run, so only a cancel during this call counts.
		cancelLeave = false;
		onLeave.Invoke(CancelOnLeave);
		Debug.Log("cancelLeave: " + cancelLeave);
	}
	
	void Awake()
	{
		// A second instance destroys itself so the first one stays current across scene loads.
		if (_current != null) {
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		current = this;
	}
#region
	/// <summary>
	/// Callbacks queued by AddCallback; only LoadSceneSingle drains them, after the passed
	/// callback, so additive loads leave them waiting.
	/// </summary>
	static System.Collections.Generic.List<System.Action<GameObject[]>> callbackOption = new System.Collections.Generic.List<System.Action<GameObject[]>>();
	/// <summary>
	/// GotoSceneComplete後に実行するコールバックを追加する。
	/// </summary>
	public static void AddCallback(System.Action<GameObject[]> callback)
	{
		callbackOption.Add(callback);
	}
	/// <summary>
	/// Looked up on every access and may be null, in which case fades are skipped.
	/// </summary>
	public CompositeAnimatorGroup mainAnimator{get{ return CompositeAnimatorGroup.FindGroup("0", "1"); }}

	public static void GotoScene(string name, bool isResume, bool isRestart, bool isPushHome, HeaderControl.StaminaType stamina, uint bg_id, uint title)
	{
		// Forwards by position: isResume, isRestart and isPushHome fill header, back and home,
		// title fills title, and withAnimation is forced to true.
		GotoScene(name, isResume, isRestart, isPushHome, stamina, bg_id, title, true);
	}

	public static void GotoScene(string sceneName, bool usingWaitScreen, bool usingFade, bool crossFade, HeaderControl.StaminaType stamina, uint contentsNameId, uint BGMUid, bool loadNextBGMToPreload, float bgmFadeInTime, float bgmFadeOutTime, System.Action<GameObject[]> callback)
	{
		// Forwards by position: usingWaitScreen, usingFade and crossFade fill header, back and
		// home, and contentsNameId and BGMUid fill bg_id and title. loadNextBGMToPreload fills
		// withAnimation, and the two BGM times fill headerDistance and bgDistance.
		GotoScene(sceneName, usingWaitScreen, usingFade, crossFade, stamina, contentsNameId, BGMUid, loadNextBGMToPreload, bgmFadeInTime, bgmFadeOutTime, callback, null);
	}

	// The trailing parameters are the later callers' names: goback/backScene, shut_down/shut_out, animation, bg and stamina_type
	// stand for back, header/back, withAnimation, bg_id and stamina; useLoading, addHistory and isTutorial have nothing to act on here.
	public static void GotoScene(string sceneName, bool header = true, bool back = true, bool home = true, HeaderControl.StaminaType stamina = HeaderControl.StaminaType.Stamina, uint bg_id = 1, uint title = 0, bool withAnimation = true, float headerDistance = 15, float bgDistance = 100, System.Action<GameObject[]> callback = null,
		bool? goback = null, bool? backScene = null, bool? shut_down = null, bool? shut_out = null, bool? animation = null, uint? bg = null, HeaderControl.StaminaType? stamina_type = null, bool useLoading = true, bool addHistory = false, bool isTutorial = false)
	{
		string name = sceneName;
		header = shut_down ?? header;
		// The first non-null wins: goback, then backScene, then shut_out, and only then back.
		back = goback ?? backScene ?? shut_out ?? back;
		withAnimation = animation ?? withAnimation;
		bg_id = bg ?? bg_id;
		stamina = stamina_type ?? stamina;
		current.FireOnLeave ();
		// Any leave listener that called the cancel action stops the move before any fade or load
		// starts.
		if (current.cancelLeave) {
			return;
		}

		Debug.LogFormat ("GotoScene: {0} -> {1}, {2}", UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name, name, withAnimation);
		if (withAnimation) {
			var animator = current.mainAnimator;
			if (animator != null) {
				animator.SetFadeSpeed (PlayerStatus.current.fadeSpeed);
				// With a main animator, the load starts only after the fade-out completes; without
				// one, it starts at once.
				animator.FadeOut ().onComplete.Subscribe (_ => {
					GotoSceneInternal(name, header, back, home, stamina, bg_id, title, headerDistance, bgDistance, callback);
				});
			} else {
				GotoSceneInternal (name, header, back, home, stamina, bg_id, title, headerDistance, bgDistance, callback);
			}
		} else {
			GotoSceneInternal(name, header, back, home, stamina, bg_id, title, headerDistance, bgDistance, callback);
		}
	}

	static void GotoSceneInternal (string name, bool header, bool back, bool home, HeaderControl.StaminaType stamina, uint bg_id, uint title, float headerDistance, float bgDistance, System.Action<GameObject[]> callback)
	{
		Debug.Assert(current != null);
		LoadingNow = false;
		// The coroutine runs on the persistent instance, so it keeps going while the old scene
		// unloads.
		current.StartCoroutine(current.LoadSceneSingle(name, header, back, home, stamina, bg_id, title, headerDistance, bgDistance, callback));
	}

	public static void AddScene(string name, System.Action<GameObject[]> callback = null)
	{
		Debug.Assert(current != null);
		current.StartCoroutine(current.LoadSceneAdditive(name, callback));
	}
	
	
	System.Collections.IEnumerator LoadSceneSingle(string name, bool header, bool back, bool home, HeaderControl.StaminaType stamina, uint bg_id, uint title, float headerDistance, float bgDistance, System.Action<GameObject[]> callback)
	{
		if (_isLoading) {
			// A load already running makes this request a no-op; the callback is never called.
			yield break;
		}

		_isLoading = true;
		HeaderControl.SetExitOnBack (false);
		BlockerControl.isDisableBlocker = false;		

		HeaderControl.SetBG (bg_id, true);
		if (name == "Home") {
			// "Home" is an alias resolved to the player's home scene name before loading.
			name = PlayerStatus.current.homeSceneName;
		}
		
		if (name == "Title") {
			yield return SceneManager.LoadSceneAsync (name);
		} else {
			// Every scene but "Title" comes from an asset bundle named "scene_" plus the
			// lowercased scene name, so "Shop" loads bundle "scene_shop".
			yield return AssetBundles.AssetBundleManager.LoadLevelAsync (string.Format ("scene_{0}", name).ToLower (), name, false);
		}
		var scene = SceneManager.GetSceneByName (name);
		while( !scene.IsValid() ) {
			Debug.LogFormat("LoadSceneSingle invalid: {0}, {1}, {2}", name, scene.isLoaded, scene.IsValid());
			yield return null;
		}
		_isLoading = false;
		// Clearing the block here frees input that was claimed before the move.
		SetBlockObject (null);
		Input.multiTouchEnabled = false;
		Common.LocalNotification.CheckReserve ();
		HeaderControl.SetEnable (header, back, home, stamina);
		HeaderControl.SetTitle (title);

		var roots = scene.GetRootGameObjects ();
		HeaderControl.SetCanvasCamera (roots, headerDistance, bgDistance);
		var callbackTmp = new System.Collections.Generic.List<System.Action<GameObject[]>> () {
			callback
		};
		callbackTmp.AddRange (callbackOption);
		// The queue is replaced before the callbacks run, so callbacks added during them wait for
		// the next single load.
		callbackOption = new System.Collections.Generic.List<System.Action<GameObject[]>> ();
		foreach (var item in callbackTmp) {
			// A null passed callback is skipped, and queued ones still run.
			if (item != null) {
				Debug.LogFormat("LoadSceneSingle roots: {0}", roots);
				item (roots);
			}
		}
		var animator = current.mainAnimator;
		if (animator != null) {
			// Fades back in only after all callbacks have set up the new scene.
			animator.FadeIn (false);
		}
	}
	
	/// <summary>
	/// Returns the loaded scenes in SceneManager order, logging each name.
	/// </summary>
	UnityEngine.SceneManagement.Scene[] GetSceneList ()
	{
		var result = new UnityEngine.SceneManagement.Scene[UnityEngine.SceneManagement.SceneManager.sceneCount];

		for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++) {
			var scene = UnityEngine.SceneManagement.SceneManager.GetSceneAt (i);
			result [i] = scene;
			Debug.LogFormat ("GetSceneList: [{0}] {1}", i, scene.name);
		}
		return result;
	}
	
	System.Collections.IEnumerator LoadSceneAdditive(string name, System.Action<GameObject[]> callback = null)
	{
		if (_isLoading) {
			yield break;
		}
		
		_isLoading = true;
		
		var scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName (name);
		Debug.LogFormat("LoadSceneAdditive: {0}, {1}, {2}, {3}", name, scene.isDirty, scene.isLoaded, scene.IsValid());
		// An already loaded scene is not loaded again; the callback still gets its roots.
		if (!scene.isLoaded) {
			var op = AssetBundles.AssetBundleManager.LoadLevelAsync(string.Format("scene_{0}", name).ToLower (), name, true);
			yield return op;
			Debug.LogFormat("LoadSceneAdditive loaded: {0}, {1}", name, op.IsDone());
			scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName (name);
		}
		while (!scene.IsValid()) {
			Debug.LogFormat("LoadSceneAdditive invalid: {0}, {1}, {2}", name, scene.isLoaded, scene.IsValid());
			yield return null;
		}
		
		_isLoading = false;
		SetBlockObject (null);
		Debug.LogFormat("LoadSceneAdditive valid: {0}, {1}, {2}", name, scene.isLoaded, scene.IsValid());
		if (callback != null) {
			var roots = scene.GetRootGameObjects ();
			Debug.LogFormat("LoadSceneAdditive: {0}, {1}, {2}", scene.path, scene.rootCount, roots);
			// A scene with no root objects skips the callback and only logs a warning.
			if (roots != null && roots.Length > 0) {
				callback(roots);
			} else {
				Debug.LogWarning("LoadSceneAdditive roots empty.");
			}
		}
	}
	

	public static void UnloadScene(string name, System.Action callback = null) {
		current.StartCoroutine(current.UnloadSceneAsync(name, callback));
	}

	/// <summary>
	/// Does not check or set _isLoading, so an unload can overlap a load.
	/// </summary>
	System.Collections.IEnumerator UnloadSceneAsync(string name, System.Action callback = null)
	{
		var op = SceneManager.UnloadSceneAsync(name);
		yield return op;
		if (callback != null) {
			callback();
		}
	}
	#endregion
	
	public System.Collections.IEnumerator LoadAssetBundleManager()
	{
		// Runs once: after the first full run ab is set and later calls return at once.
		if (ab != null) {
			yield break;
		}
		
		// The bundle source URL and version must be set before Initialize fetches the web
		// manifest.
		AssetBundles.AssetBundleManager.SetSourceAssetBundleURL(Tiger.Common.Data.Instance.network_data.res_url, Tiger.Common.Data.Instance.network_data.res_version);
		var init = AssetBundles.AssetBundleManager.Initialize(AssetBundles.AssetBundleManager.ManifestType.Web);
		yield return init;
		ab = AssetBundles.AssetBundleManager.Instance;
		// Sound switches to downloaded assets only after the bundle manager is ready.
		yield return Sound.SoundManager.ChangeDownloadAssets ();
	}

	void OnApplicationFocus(bool hasFocus) {
	}

	void OnApplicationPause(bool isPause) {
	}
}

	}
}
