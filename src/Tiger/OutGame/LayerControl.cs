/*
 * Loads a scene on demand through GameControl.AddScene and keeps its component T as root, left
 * inactive for the caller to show. Later Load calls reuse root, Hide deactivates it, and Remove
 * unloads the scene and clears the loaded state.
 */
using UnityEngine;
using System.Collections;

namespace Tiger.OutGame
{
	public class LayerControl : MonoBehaviour {
		public string	sceneName;
		public Component	root;
		public bool		isLoaded;
		private bool 	enter;

		public IEnumerator Load<T>(System.Action<T> callback=null) where T : Component
		{
			// While one Load is in progress, any other call ends immediately and its callback is
			// not invoked.
			if(enter){
				yield break;
			}
			enter = true;
			if(root == null) {
				GameControl.AddScene(sceneName, (roots) => {
					roots.ForEach((a)=>a.SetActive(false));
					T t = roots.GetComponent<T>();
					t.gameObject.SetActive(false);
					root = t;
					isLoaded = true;
					var myCanvas = transform.root.GetComponent<Canvas>();
					var targetCanvas = t.GetComponent<Canvas>();
					// When both canvases exist, the loaded canvas uses the same camera and sorts
					// one order above this one, so it draws on top.
					if(myCanvas != null && targetCanvas != null){
						targetCanvas.renderMode = RenderMode.ScreenSpaceCamera;
						targetCanvas.worldCamera = myCanvas.worldCamera;
						targetCanvas.overrideSorting = true;
						targetCanvas.sortingOrder = myCanvas.sortingOrder+1;
					}
				});
			}
			// Waits for the scene callback to set isLoaded. It passes at once when root already
			// exists.
			yield return new WaitUntil(()=>isLoaded);
			if(callback != null)
				callback(root as T);
			enter = false;
		}

		public T GetRootComponent<T>() where T : Component{
			return root as T;
		}

		public void Hide(){
			if(root != null){
				root.gameObject.SetActive(false);
			}
		}

		[ContextMenu("Remove")]
		public void Remove(){
			if(root != null){
				GameControl.UnloadScene(sceneName, ()=>{
					root = null;
					isLoaded = false;
				});
			}
		}
	}
}
