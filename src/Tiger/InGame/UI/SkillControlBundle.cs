/*
 * Sets up and owns the per-slot wiring for an actor's active skill buttons. Initialize disposes
 * the previous wiring, shows controls up to the actor's slot count and hides the rest. For each
 * shown control that has a Button, it builds a ControlRelation and stores it in
 * _relationDictionary keyed by the control. GetSkillHandler is how slots are reached; it returns
 * the shared EmptyHandler for any slot without a relation, so callers never need a null check.
 * Sleep and blind flags are cached and broadcast to every slot only when they change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Tiger.InGame.Additional;
using DBaccessor;
using UniRx;

namespace Tiger.InGame.UI
{
	public class SkillControlBundle : UIExtendBehaviour
	{
		// ############################################################
		#region Construct

		protected struct ControlRelation
		{
			public ISkillButtonEvent		eventer;
			public SkillControlHandle		handler;
			public SkillIconProvider		iconProvider;
			public StandbySpriteProvider	standbyProvider;
			public SkillOrderProviderConfigurator orderConfigurator;
		}

		/// <summary>
		/// Wraps null, so every call on it does nothing and every query returns false.
		/// </summary>
		protected static readonly SkillControlHandle EmptyHandler = new SkillControlHandle(null);

		[SerializeField]						protected	SkillControl[]					_controllers;
		/// <summary>
		/// Both flags start false. Initialize's SetSleep(false) and SetBlindProgress(false) reach
		/// the new handles only if the flag was true before.
		/// </summary>
		protected		bool													_isSleep;
		protected		bool													_isBlindProgress;
		protected		Dictionary<SkillControl , ControlRelation>				_relationDictionary = new Dictionary<SkillControl , ControlRelation>();

		#endregion




		// ############################################################
		#region MonoBehaviour interface

		protected		void		OnDestroy()			
		{
			// Disposes every relation's parts when this behaviour is destroyed.
			ClearDictionary();
		}

		protected virtual void	Start				( )
		{
			if( null == _controllers )
			{
			}
		}

		#endregion




		// ##################################################
		#region Functions

		public	void	Initialize				( Actor owner , bool isMineActor )
		{
			// Clearing comes first so a repeated Initialize disposes the old wiring. A null owner
			// leaves the controls' active states untouched but with no relations.
			ClearDictionary();

			if( owner == null )
			{
				return;
			}

			ActiveSkillController skillController = owner.ActiveSkill;

			// With 3 slots and 4 controllers, index 3 is deactivated and indices 0 to 2 are wired.
			int	activeNum    = skillController.GetSlotNum;
			int	multipleSlot = _controllers.Length;

			SkillControl	control   = null;
			for( int indexer=0 ; indexer < multipleSlot ; indexer++ )
			{
				control = _controllers[indexer];
				if( null == control )
				{
					continue;
				}
				
				if( activeNum <= indexer )
				{
					control.gameObject.SetActive(false);
					continue;
				}
				control.gameObject.SetActive(true);

				Button	button  = control.GetComponent<Button>();
				// A control without a Button stays active but gets no relation, so its slot
				// resolves to EmptyHandler.
				if( null == button )
				{
					continue;
				}

				ControlRelation relation = new ControlRelation();

				relation.orderConfigurator = new SkillOrderProviderConfigurator(owner , indexer , control);
				// The local actor's buttons send skill requests, while other actors' buttons show
				// an info popup. The title type is Active_01 offset by the slot index, so slot 2
				// uses Active_01 + 2.
				relation.eventer		   =
					isMineActor ?
					new RequestSkillButtonEvent ( button , control , owner , indexer , relation.orderConfigurator.Provider ) :
					new InfoPopupButtonEvent	( button , owner , (CARDSKILLTITLEDEF.Defs)(CARDSKILLTITLEDEF.Defs.Active_01 + indexer) , owner.ActiveSkill.GetActionUid(indexer) );
				
				relation.handler		   = new SkillControlHandle(control);

				relation.iconProvider      = new SkillIconProvider(control);
				relation.iconProvider.SetIconAsyncRequest(skillController.GetActionUid(indexer));

				relation.standbyProvider   = new StandbySpriteProvider();
				control.SetStandbySpriteProvider(relation.standbyProvider);

				// Dictionary.Add throws if the same SkillControl appears twice in _controllers.
				_relationDictionary.Add(control , relation);
			}

			SetBlindProgress(false);
			SetSleep(false);
		}

		public	SkillControlHandle		GetSkillHandler			( int slotIndex )
		{
			SkillControlHandle	handler = EmptyHandler;
			SkillControl		control = GetAvailableControl(slotIndex);
			if( null != control )
			{
				ControlRelation	relation;
				if( _relationDictionary.TryGetValue(control , out relation) )
				{
					handler = relation.handler;
				}
			}
			return handler;
		}

		#endregion




		// ##################################################
		#region Subroutines

		protected bool  IsAvailable			( int slotIndex )
		{
			// Uses activeSelf, so controls deactivated by Initialize count as unavailable.
			if( null == _controllers || 0 > slotIndex || _controllers.Length <= slotIndex )
			{
				return false;
			}

			return null != _controllers[slotIndex] && _controllers[slotIndex].gameObject.activeSelf;
		}

		protected SkillControl	GetAvailableControl		( int slotIndex )
		{
			return	 IsAvailable(slotIndex) ? _controllers[slotIndex] : null;
		}

		protected void	ClearDictionary			( )
		{
			if( null == _relationDictionary )
			{
				return;
			}

			foreach( var relationPair in _relationDictionary )
			{
				// All five parts are disposed before Clear, so no relation leaves a live part
				// behind.
				relationPair.Value.eventer.Dispose();
				relationPair.Value.handler.Dispose();
				relationPair.Value.iconProvider.Dispose();
				relationPair.Value.standbyProvider.Dispose();
				relationPair.Value.orderConfigurator.Dispose();
			}
			_relationDictionary.Clear();
		}

		/// <summary>
		/// Reaches every non-null controller, including the ones Initialize deactivated.
		/// </summary>
		protected override	void	OnChangedVisible		(bool isVisible)
		{
			if( _controllers != null )
			{
				for( int indexer=0 ; indexer<_controllers.Length ; indexer++ )
				{
					SkillControl	control = _controllers[indexer];
					if( null == control )
					{
						continue;
					}
					control.SetVisible(isVisible);
				}
			}
		}

		protected override	void	OnChangedPause			(bool isPause)
		{
			if( _controllers != null )
			{
				for( int indexer=0 ; indexer<_controllers.Length ; indexer++ )
				{
					SkillControl	control = _controllers[indexer];
					if( null == control )
					{
						continue;
					}
					control.SetPause(isPause);
				}
			}
		}
		
		#endregion




		// ##################################################
		#region Guide

		public	void	SetSleep			( bool isSleep )
		{
			if( _isSleep != isSleep )
			{
				_isSleep = isSleep;
				// Slots without a relation get EmptyHandler, so the loop safely covers every
				// controller index.
				for( int indexer=0 ; indexer<_controllers.Length ; indexer++ )
				{
					GetSkillHandler(indexer).SetSleep(_isSleep);
				}
			}
		}

		public	bool	IsSleep				( )
		{
			return _isSleep;
		}

		public	void	SetBlindProgress	( bool isBlind )
		{
			if( _isBlindProgress != isBlind )
			{
				_isBlindProgress = isBlind;
				for( int indexer=0 ; indexer<_controllers.Length ; indexer++ )
				{
					GetSkillHandler(indexer).SetBlindProgress(isBlind);
				}
			}
		}

		public	bool	IsBlindProgress		( )
		{
			return _isBlindProgress;
		}

		public	void	ForceChargedAll		( )
		{
			for( int indexer=0 ; indexer<_controllers.Length ; indexer++ )
			{
				// A rate of 1 marks each slot fully charged. The count argument is 0.
				GetSkillHandler(indexer).ApplyProgress(1f , 0);
			}
		}

		public	void	UnstandbyAll		( )
		{
			for( int indexer=0 ; indexer<_controllers.Length ; indexer++ )
			{
				GetSkillHandler(indexer).Unstandby();
			}
		}

		#endregion
	}
}
