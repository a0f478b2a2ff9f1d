using System.Linq;
using UnityEngine;
using UniRx;

namespace Tiger.OutGame
{
	/// <summary>
	/// Shows its object and plays the CompositeAnimators under it whose group is fadeInGroup as its fade-in,
	/// and those whose group is fadeOutGroup as its fade-out. onComplete tells the end of the fade last started.
	/// </summary>
	public class CompositeAnimatorGroup : MonoBehaviour
	{
		public string fadeInGroup = "0";
		public string fadeOutGroup = "1";
		public BoolReactiveProperty isPlaying = new BoolReactiveProperty();

		float fadeSpeed = 1.0f;
		CompositeAnimator[] playing = new CompositeAnimator[0];

		public static CompositeAnimatorGroup FindGroup(string fadeIn, string fadeOut)
		{
			return FindObjectsOfType<CompositeAnimatorGroup>().FirstOrDefault(g => g.fadeInGroup == fadeIn && g.fadeOutGroup == fadeOut);
		}

		// Emits once when the current fade has ended (at once when none is playing).
		public IObservable<Unit> onComplete
		{
			get { return isPlaying.Where(p => !p).First().Select(_ => Unit.Default); }
		}

		public void SetFadeSpeed(float speed)
		{
			fadeSpeed = speed;
		}

		public CompositeAnimatorGroup FadeIn(bool skip = false)
		{
			gameObject.SetActive(true);
			return Fade(fadeInGroup, skip);
		}

		public CompositeAnimatorGroup FadeOut(bool skip = false)
		{
			return Fade(fadeOutGroup, skip);
		}

		// Plays the elements of any one group.
		public CompositeAnimatorGroup FadeFor(string groupName)
		{
			return Fade(groupName, false);
		}

		// True once every element of the fade last started has waited out its delay.
		public bool IsFinishedDelay
		{
			get { return playing.All(a => a == null || a.IsFinishedDelay); }
		}

		// Puts every element back at its start, as before a fade-in.
		public void Mark()
		{
			foreach (var animator in GetAnimators(null))
			{
				animator.Mark();
			}
			playing = new CompositeAnimator[0];
			isPlaying.Value = false;
		}

		// Puts the elements of one group back at their start.
		public void Mark(string groupName)
		{
			foreach (var animator in GetAnimators(groupName))
			{
				animator.Mark();
			}
			playing = playing.Where(a => a.group != groupName).ToArray();
			UpdatePlaying();
		}

		// Fades in when opened and out when closed; with animate false it goes straight to the end.
		public void OnOpen(bool open, bool animate)
		{
			if (open)
			{
				FadeIn(!animate);
			}
			else
			{
				FadeOut(!animate);
			}
		}

		// Puts the elements of the fade last started back at its start; stop leaves them there.
		public void Rewind(bool stop)
		{
			Seek(0.0f, !stop);
		}

		public void Seek(float time, bool play = false)
		{
			foreach (var animator in playing)
			{
				animator.Seek = time;
				if (!play) animator.Stop();
			}
			UpdatePlaying();
		}

		public void PauseAll(bool pause)
		{
			foreach (var animator in playing)
			{
				animator.Pause(pause);
			}
		}

		CompositeAnimatorGroup Fade(string groupName, bool skip)
		{
			playing = GetAnimators(groupName);
			foreach (var animator in playing)
			{
				animator.speed = fadeSpeed;
				animator.Replay();
				if (skip)
				{
					animator.Seek = 1.0f;
					animator.Stop();
				}
			}
			isPlaying.Value = true;
			UpdatePlaying();
			return this;
		}

		// Only this group's own animators: those under a nested group (a dialog inside a dialog) are
		// that group's fades.
		CompositeAnimator[] GetAnimators(string groupName)
		{
			return GetComponentsInChildren<CompositeAnimator>(true).Where(a => (groupName == null || a.group == groupName) && Owner(a.transform) == this).ToArray();
		}

		static CompositeAnimatorGroup Owner(Transform t)
		{
			for (; t != null; t = t.parent)
			{
				var group = t.GetComponent<CompositeAnimatorGroup>();
				if (group != null) return group;
			}
			return null;
		}

		void UpdatePlaying()
		{
			isPlaying.Value = playing.Any(a => a != null && a.IsPlaying());
		}

		void LateUpdate()
		{
			if (isPlaying.Value)
			{
				UpdatePlaying();
			}
		}
	}
}
