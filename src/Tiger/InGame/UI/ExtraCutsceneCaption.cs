/*
 * Shows the caption, level and flavor texts for an extra attack cutscene and fades them in. The
 * setters return the caption, so calls chain, for example SetCaption(a).SetLevel(b).Play(). Play
 * runs the fade only when the caption text is non-empty; otherwise it finishes any running fade.
 * The level line is hidden whenever its text is empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
	public class ExtraCutsceneCaption : UIExtendBehaviour, IExtraCutsceneCaption
	{
		[SerializeField]
		protected Text _textField;
		[SerializeField]
		protected Text _levelField;
		[SerializeField]
		protected Text _flavorField;

		[SerializeField]
		protected OutGame.CompositeAnimatorGroup _fadeInAnimator;

		//====================================================

		protected void Start()
		{
			if(null == _textField)
			{
			}

			if(null == _fadeInAnimator)
			{
			}
		}

		//====================================================

		public IExtraCutsceneCaption SetCaption(string caption)
		{
			if(null != _textField)
			{
				_textField.text = caption;
			}

			return this;
		}

		public IExtraCutsceneCaption SetLevel(string level)
		{
			if(null != _levelField)
			{
				_levelField.text = level;
			}

			return this;
		}

		public IExtraCutsceneCaption SetFlavor(string flavor)
		{
			if(null != _flavorField)
			{
				_flavorField.text = flavor;
			}

			return this;
		}

		public void Play()
		{
			if(null != _fadeInAnimator)
			{
				if(ExistsCaption())
				{
					if(null != _levelField)
					{
						// An empty level string hides the level object, so no blank line appears
						// in the caption.
						_levelField.gameObject.SetActive(!_levelField.text.IsNullOrEmpty());
					}
					_fadeInAnimator.FadeIn();
				}
				else
				{
					// With no caption text nothing fades in; a fade still running is pushed to its
					// end.
					Stop();
				}
			}
		}

		public void Stop()
		{
			if(null != _fadeInAnimator)
			{
				if(IsPlaying())
				{
					// Seeking to 1.0 jumps a running fade to its end; an idle animator is left
					// untouched.
					_fadeInAnimator.Seek(1.0f);
				}
			}
		}

		public bool IsPlaying()
		{
			return(null != _fadeInAnimator) ? _fadeInAnimator.isPlaying.Value : false;
		}

		protected bool ExistsCaption()
		{
			// No text field, or empty text, counts as no caption.
			return(null != _textField) ? !_textField.text.IsNullOrEmpty() : false;
		}

		protected override void OnChangedVisible(bool isVisible)
		{
			if(null != _textField)
			{
				_textField.enabled = isVisible;
			}
			if(null != _levelField)
			{
				// The level object needs both visibility and non-empty text, the same rule Play
				// uses.
				_levelField.gameObject.SetActive(isVisible && !_levelField.text.IsNullOrEmpty());
			}
			if(null != _flavorField)
			{
				_flavorField.enabled = isVisible;
			}
		}
		protected override void OnChangedPause(bool isPause)
		{
			if(null != _fadeInAnimator)
			{
				_fadeInAnimator.PauseAll(isPause);
			}
		}
	}
}
