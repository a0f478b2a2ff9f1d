/*
 * Sends the BGM property's track to SoundManager on every change; with playOnAwake false the
 * starting value is skipped until Play is called or the value changes, and Stop sends NONE.
 */
using UnityEngine;

using UniRx;

namespace Sound
{
	public class SoundChanger : MonoBehaviour {

		//シーンで再生したい曲を選択
		public BGMReactiveProperty BGM = new BGMReactiveProperty();
		public bool playOnAwake = true;

		// Use this for initialization
		void Start ()
		{
			BGM
				.Skip(playOnAwake? 0 : 1)
				.Subscribe(OnBGM);
		}
		void OnBGM(DBaccessor.SOUNDBGM.Defs bgm)
		{
			Debug.LogWarning("SoundChanger: " + bgm, gameObject);

			//再生
			SoundManager.PlayBGM((uint)bgm);
		}
		public void Play()
		{
			OnBGM(BGM.Value);
		}
		public void Stop()
		{
			OnBGM(DBaccessor.SOUNDBGM.Defs.NONE);
		}
    }
}
