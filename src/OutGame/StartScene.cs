using UnityEngine;

using UniRx;

using Caltenex.WebNetwork;
using DBaccessor;

/**
  スタートシーン用のタイガークラス
 */
namespace OutGame
{
	/// <summary>
	/// Only moves from WaitInit to StartScene on the first frame; the other states do nothing.
	/// </summary>
	public class StartScene : MonoBehaviour {

		enum State {
			WaitInit,
			StartScene,
			WaitLoad
		};

		//最初の取り敢えずの状態
		State _state;

		// Use this for initialization
		void Start () {
			_state = State.WaitInit;
		}
		
		// Update is called once per frame
		void Update () {
			switch( _state ) {
			case State.WaitInit:
				_state = State.StartScene;
				break;
			case State.StartScene:
				break;
			case State.WaitLoad:
				break;
			}
		}
	};
}
