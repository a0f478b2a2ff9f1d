/*
 * Keeps one instance: later copies destroy themselves in Awake, and the surviving one loads the
 * 2D/GlobalCanvas resource in Start, instantiates it and keeps it across scene loads.
 */
using UnityEngine;

namespace Tiger.Common
{
	public class GlobalCanvasControl : MonoBehaviour
	{
		public static GlobalCanvasControl current { get; private set; }

		public static GameObject GlobalCanvasObject { get; private set; }

		void Awake()
		{
			if ( current != null ) { Destroy( gameObject ); return; }
			current = this;
		}

		void Start()
		{
			GameObject obj = Resources.Load( "2D/GlobalCanvas" ) as GameObject;
			if ( obj == null ) return;
			GlobalCanvasObject = Instantiate( obj );
			GlobalCanvasObject.name = obj.name;
			DontDestroyOnLoad( GlobalCanvasObject );
		}
	}
}
