/*
 * Unity component that initializes the Facebook SDK on Awake and logs an app activation, either at
 * once if the SDK is already initialized or from the init callback once it succeeds. While the SDK
 * reports the game hidden, the time scale is set to zero, pausing scaled time.
 */
using UnityEngine;
using Facebook.Unity;

namespace Tiger.Common
{
public class FacebookInit : MonoBehaviour {

	void Awake () {
		// FBインスタンス初期化

		if (FB.IsInitialized == false) {
			Debug.Log ("FacebookInit : Awake() : FB.Init()");

			// インスタンス初期化
			FB.Init (InitCallback, OnHideUnity);
		}
		else{
			// 起動時イベント送信
			Debug.Log ("FacebookInit : Awake() : FB.ActivateApp()");
			FB.ActivateApp ();
		}
	}

	/////////////////////////////////
	// プライベートメソッド
	/////////////////////////////////
	private void InitCallback() {

		//　インスタンス初期化完了→起動時イベント送信
		if (FB.IsInitialized == true) {
			Debug.Log ("FacebookInit : InitCallback() : FB.ActivateApp()");

			FB.ActivateApp ();
		} else {
			Debug.Log ("FacebookInit : InitCallback() : Failed.");
		}
	}

	/// <summary>
	/// ポーズ/再開
	/// </summary>
	/// <param name="isGameShown"></param>
	private void OnHideUnity(bool isGameShown) {
		Debug.Log ("FacebookInit : OnHideUnity() : isGameShown = " + isGameShown);

		if (!isGameShown) {
			Time.timeScale = 0;
		} else {
			Time.timeScale = 1;
		}
	}
}
}
