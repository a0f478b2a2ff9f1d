/*
 * Single-instance holder for the follow-up attack UI's skip button and caption bundle. The first
 * instance to wake becomes Instance and hides itself, and any later one destroys its own
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

using Sound;
using Tiger.InGame.UI;

namespace Tiger.InGame.UI
{
	/// <summary>
	/// 追撃演出の親
	/// </summary>
	public class ExtraAttackParent : MonoBehaviour
	{
		[SerializeField]
		private Button						_skipBtn;

		[SerializeField]
		private ExtraCutsceneCaptionBundle	_captionBundle;

		public Button SkipBtn
		{
			get { return _skipBtn; }
		}

		public ExtraCutsceneCaptionBundle CaptionBundle
		{
			get { return _captionBundle; }
		}

		/// <summary>
		/// インスタンス
		/// </summary>
		public static ExtraAttackParent Instance { get; private set; }

		void Awake()
		{
			if (Instance != null)
			{
				Destroy(gameObject);
				return;
			}

			Instance = this;

			gameObject.SetActive(false);
		}
	}
}
