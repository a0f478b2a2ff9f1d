/*
 * Switches between two object sets by whether the team extra attack is usable: the enable set
 * shows when usable, and the disable set when not. Both sets are hidden while sleeping or while
 * the behaviour is not visible. The setters refresh only on a real change; Start and visibility
 * changes always refresh.
 */
using UnityEngine;

namespace Tiger.InGame.UI
{
	public class TeamExtraSuggestion : UIExtendBehaviour
	{
		[SerializeField]
		protected GameObject[] _onDisableVisibleObjects;

		[SerializeField]
		protected GameObject[] _onEnableVisibleObjects;

		protected bool _isUsable;

		protected bool _isSleep;

		//====================================================

		protected void Start()
		{
			if(null == _onDisableVisibleObjects)
			{
			}
			if(null == _onEnableVisibleObjects)
			{
			}

			this.UpdateVisibleObject();
		}

		protected override void OnChangedVisible(bool isVisible)
		{
			this.UpdateVisibleObject();
		}

		protected override void OnChangedPause(bool isPause)
		{
		}

		//====================================================

		public void SetUsable(bool isUsableExtraAttack)
		{
			// Skips the refresh when the flag is unchanged, so objects are not toggled again.
			if(_isUsable != isUsableExtraAttack)
			{
				_isUsable = isUsableExtraAttack;
				this.UpdateVisibleObject();
			}
		}

		public void SetSleep(bool isSleep)
		{
			if(_isSleep != isSleep)
			{
				_isSleep = isSleep;
				this.UpdateVisibleObject();
			}
		}

		public bool IsSleep()
		{
			return _isSleep;
		}

		protected void UpdateVisibleObject()
		{
			if(null != _onDisableVisibleObjects)
			{
				// For example, with usable false, awake and visible, the disable set shows and the
				// enable set below is hidden.
				var isOpenUI = !_isUsable && !_isSleep && this.IsVisible();
				for(var i = 0; i < _onDisableVisibleObjects.Length; i++)
				{
					_onDisableVisibleObjects[i].gameObject.SetActive(isOpenUI);
				}
			}

			if(null != _onEnableVisibleObjects)
			{
				// Mirror of the rule above: at most one of the two sets is active at a time.
				var isOpenUI = _isUsable && !_isSleep && this.IsVisible();
				for(var i = 0; i < _onEnableVisibleObjects.Length; i++)
				{
					_onEnableVisibleObjects[i].gameObject.SetActive(isOpenUI);
				}
			}
		}
	}
}
