/*
 * Looks up an extra attack resource row by uid, loads its background and word sprites through the
 * battle UI loader, and applies both to an ExtraCard in one synchronous call. _hasFinished is
 * false only during that call. After Dispose the control is detached, so later requests return
 * false.
 */
using System;
using UnityEngine;

namespace Tiger.InGame.UI
{
	public class ExtraCardSpriteProvider : IDisposable
	{
		protected ExtraCard _control;
		protected bool _hasFinished = true;

		public ExtraCardSpriteProvider(ExtraCard applyTo)
		{
			_control = applyTo;
		}

		public void Dispose()
		{
			_control = null;
			_hasFinished = true;
		}

		public bool SetRequest(uint battleExtraAttackResourceUid)
		{
			if(null == _control)
			{
				return false;
			}
			// A uid of 0 is rejected before any table lookup, and false is returned.
			if(0 == battleExtraAttackResourceUid)
			{
				return false;
			}

			_hasFinished = false;

			// The row supplies two resource uids: one for the card back and one for the type word.
			var battleExtraTable = DBaccessor.DB.Instance.BattleExtraAttackResource[battleExtraAttackResourceUid];
			var fixUI = BattleFixUI.Instance;
			var cardBack = fixUI.fixUiResourceLoader.GetSpriteFromResourceUid(battleExtraTable.uiBgResUid);
			var typeWord = fixUI.fixUiResourceLoader.GetSpriteFromResourceUid(battleExtraTable.uiWordResUid);

			_control.SetCardBack(cardBack);
			_control.SetTypeWord(typeWord);

			_hasFinished = true;
			return true;
		}

		public bool HasFinishedRequest()
		{
			return _hasFinished;
		}
	}
}
