/*
 * Holds a left and a right cutscene caption and hands out one by Direction. A visibility change
 * reaches a caption only as visible-while-playing, so idle captions stay hidden. Pause is
 * forwarded to both.
 */
using UnityEngine;

namespace Tiger.InGame.UI
{
	public class ExtraCutsceneCaptionBundle : UIExtendBehaviour
	{
		public enum Direction
		{
			Left,
			Right
		}

		[SerializeField]
		protected ExtraCutsceneCaption _left;

		[SerializeField]
		protected ExtraCutsceneCaption _right;

		//====================================================

		protected void Start()
		{
			if(null == _left)
			{
			}
			if(null == _right)
			{
			}
		}

		protected override void OnChangedVisible(bool isVisible)
		{
			if(null != _left)
			{
				_left.SetVisible(isVisible && _left.IsPlaying());
			}
			if(null != _right)
			{
				_right.SetVisible(isVisible && _right.IsPlaying());
			}
		}
		protected override void OnChangedPause(bool isPause)
		{
			if(null != _left)
			{
				_left.SetPause(isPause);
			}
			if(null != _right)
			{
				_right.SetPause(isPause);
			}
		}

		public IExtraCutsceneCaption GetControl(Direction direction)
		{
			// Any value other than Left returns the right caption.
			return(Direction.Left == direction) ? _left : _right;
		}
	}
}
