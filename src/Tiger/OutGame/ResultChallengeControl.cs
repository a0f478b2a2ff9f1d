using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Tiger.OutGame
{
	/// <summary>
	/// One stage challenge on the result screen: its text, and the clear mark that plays in when this
	/// battle has just cleared it.
	/// </summary>
	public class ResultChallengeControl : MonoBehaviour
	{
		[SerializeField] private Text _text;
		[SerializeField] private GameObject _clearMark;
		[SerializeField] private CompositeAnimatorGroup _clearAnimator;

		// True when the challenge was cleared in this battle, so Show has something to play.
		public bool NeedUpdate { get; private set; }

		public void SetInfo(Challenge challenge, bool before, bool after)
		{
			NeedUpdate = !before && after;
			if (_text != null) _text.text = challenge.Text;
			if (_clearMark != null) _clearMark.SetActive(before);
		}

		public IEnumerator Show()
		{
			if (_clearMark != null) _clearMark.SetActive(true);
			if (_clearAnimator != null)
			{
				yield return _clearAnimator.FadeIn().onComplete.ToYieldInstruction();
			}
			NeedUpdate = false;
		}
	}
}
