/*
 * Loads a skill icon into an ISkillControl. SetIconAsyncRequest resolves the icon resource through
 * two lookups from the battle action uid, then runs the supplier coroutine. The supplier's
 * callback applies the sprite if the provider still holds a control. _hasFinished is false only
 * while a request is pending.
 */
using System;
using UnityEngine;
using UniRx;
using DBaccessor;

namespace Tiger.InGame.UI
{
	public class SkillIconProvider : ISkillIconSpriteProvider , IDisposable
	{
		private	ISkillControl	_control;
		/// <summary>
		/// Starts true, so a provider with no request reports itself finished.
		/// </summary>
		private	bool			_hasFinished = true;

		public SkillIconProvider(ISkillControl applyTo)
		{
			_control = applyTo;
		}

		public	void			Dispose						( )
		{
			_control = null;
			_hasFinished = true;
		}

		public bool SetIconAsyncRequest(uint battleActionUid)
		{
			if( null == _control )
			{
				return false;
			}
			uint	battleSkillUid = DB.Instance.BattleActionParam.get_battle_skill_def(battleActionUid);
			uint	resourceUid    = DB.Instance.BattleSkillDef.get_battle_skill_icon(battleSkillUid);
			// A resource uid of 0 returns false and leaves _hasFinished as it was.
			if( 0 == resourceUid )
			{
				return false;
			}
			_hasFinished	= false;

			Observable.FromCoroutine( () =>
			{
				return	BattleFixUI.Instance.IconSupplier.Supply(resourceUid , BattleFixUI.Instance.gameObject,
						(sprite) =>
						{
							// If Dispose ran while the sprite was loading, the sprite is dropped,
							// but the request is still marked finished.
							if( null != _control )
							{
								_control.SetIcon(sprite);
							}
							_hasFinished = true;
							return;
						});
			}, false)
			.Subscribe()
			.AddTo(BattleFixUI.Instance.gameObject);

			return true;
		}

		public bool HasFinishedRequest()
		{
			return _hasFinished;
		}
	}
}
