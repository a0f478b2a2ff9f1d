/*
 * Before the first scene loads, this builds one persistent root object called GlobalObject, fixes
 * the frame rate at 60, and attaches the global services to it, either directly as components or
 * on child objects parented under it. It then loads the Header scene additively through a
 * coroutine. The static current field guards the setup so it runs only once. Once the Header scene
 * is valid, the root objects of an already-loaded Title scene, if there is one, are passed to
 * HeaderControl.SetCanvasCamera.
 */
using System.Collections;
using Tiger.EvdevanJackpot;
using Tiger.OutGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Fabric.Internal;
using Fabric.Internal.Crashlytics;
using TwitterKit.Internal;

namespace Tiger.Common
{
	public class ManagerStarter : MonoBehaviour
	{
		/// <summary>
		/// Holds the persistent root object. When it is non-null, Init has already run, so any
		/// later call returns at once.
		/// </summary>
		static GameObject current;
		public static bool DebugMenu = true;

		/// <summary>
		/// Unity calls this static method automatically, before the first scene's objects are
		/// loaded.
		/// </summary>
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		static void Init()
		{
			if (current != null) return;
			current = new GameObject("GlobalObject");
			// This keeps the root, and every child parented under it below, alive across scene
			// loads, so these services last for the whole run.
			DontDestroyOnLoad(current);
			Application.targetFrameRate = 60;

			GameObject fabricInit = new GameObject("FabricInit");
			fabricInit.AddComponent<FabricInit>();
			fabricInit.transform.parent = current.transform;
			GameObject crashlyticsInit = new GameObject("CrashlyticsInit");
			crashlyticsInit.AddComponent<CrashlyticsInit>();
			crashlyticsInit.transform.parent = current.transform;
			current.AddComponent<brivovio.TBinput>();
			current.AddComponent<AssetBundles.AssetBundleManager>();
			current.AddComponent<DBaccessor.DB>();
			current.AddComponent<Message.MessageManager>();
			current.AddComponent<Data>();
			GameControl gameControl = current.AddComponent<GameControl>();
			current.AddComponent<ApiControl>();
			current.AddComponent<ImageCache>();
			current.AddComponent<GlobalCanvasControl>();
			current.AddComponent<TapEffectControl>();
			current.AddComponent<StoreManager>();
			current.AddComponent<GrowthPushComponent>();
			current.AddComponent<LocalNotification>();
			Instantiate(Resources.Load("Sound/CriWareLibraryInitializer"));

			var evdevanJackpotMsgObj = new GameObject("EvdevanJackpotMessaging");
			evdevanJackpotMsgObj.AddComponent<ChatManager>();
			evdevanJackpotMsgObj.transform.parent = current.transform;

			GameObject twitterGO = new GameObject("Twitter Kit for Unity");
			twitterGO.AddComponent<TwitterInit>();
			twitterGO.transform.parent = current.transform;

			GameObject facebookGO = new GameObject("Facebook SDK Init");
			facebookGO.AddComponent<FacebookInit>();
			facebookGO.transform.parent = current.transform;

			// A static method cannot start a coroutine itself, so it runs on the GameControl
			// component, whose object persists.
			gameControl.StartCoroutine (LoadHeader ());
		}



		static IEnumerator LoadHeader()
		{
			var sceneName = "Header";
			// Yielding the async operation waits until the additive load has finished.
			yield return SceneManager.LoadSceneAsync (sceneName, LoadSceneMode.Additive);
			var scene = SceneManager.GetSceneByName (sceneName);
			// This polls once per frame until GetSceneByName returns a valid handle for Header.
			yield return new WaitUntil (() =>
				scene.IsValid ()
			);
			// If Title is not loaded, the handle is invalid and no canvas camera is set.
			scene = SceneManager.GetSceneByName ("Title");
			if (scene.IsValid()) {
				var rootObjects = scene.GetRootGameObjects ();
				HeaderControl.SetCanvasCamera (rootObjects, 15, 100);
			}
		}
	}
}
