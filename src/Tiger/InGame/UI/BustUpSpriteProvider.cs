/*
 * Resolves a card's bust-shot sprite through the battle UI resource loader and hands it to a
 * BustUpControl in a single synchronous call, so _hasFinished is false only while SetRequest runs.
 */
using UnityEngine;

namespace Tiger.InGame.UI
{
	public class BustUpSpriteProvider
	{
		protected BustUpControl _control;
		protected bool _hasFinished = true;

		public BustUpSpriteProvider(BustUpControl applyTo)
		{
			_control = applyTo;
		}

		public void Dispose()
		{
			_control = null;
			_hasFinished = true;
		}

		public bool SetRequest(uint cardInfoUid)
		{
			if(null == _control)
			{
				return false;
			}
			// A uid of 0 is rejected: the sprite is left unchanged and false is returned.
			if(0 == cardInfoUid)
			{
				return false;
			}

			_hasFinished = false;

			var fixUI = BattleFixUI.Instance;
			// The chain goes from card uid to bust-shot graphic id to a sprite from the fixed UI
			// loader.
			var bustUp = fixUI.fixUiResourceLoader.GetSpriteFromResourceUid(DBaccessor.DB.Instance.CardInfo.BustshotGraphicId(cardInfoUid));

			if(null != _control)
			{
				_control.SetBustUp(bustUp);
			}

			_hasFinished = true;
			return true;
		}

		public bool HasFinishedRequest()
		{
			return _hasFinished;
		}
	}
}
