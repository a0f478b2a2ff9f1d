/*
 * Base for UI components that hold a visible flag, which starts true, and a pause flag, which
 * starts false; the setters call the abstract hooks only when the value actually changes.
 */
using UnityEngine;

namespace Tiger.InGame.UI
{
	public abstract class UIExtendBehaviour : MonoBehaviour, IVisible, IPausable
	{
		private bool _isPause;

		protected abstract void OnChangedVisible(bool isVisible);
		protected abstract void OnChangedPause(bool isPause);

		private bool _isVisible = true;

		public bool IsVisible()
		{
			return _isVisible;
		}

		public void SetVisible(bool isVisible)
		{
			if (isVisible != _isVisible)
			{
				_isVisible = isVisible;
				OnChangedVisible(_isVisible);
			}
		}

		public bool IsPause()
		{
			return _isPause;
		}

		public void SetPause(bool isPause)
		{
			if (isPause != _isPause)
			{
				_isPause = isPause;
				OnChangedPause(_isPause);
			}
		}
	}
}
