/*
 * Wraps one tank GameObject and keeps its animator, an optional crew animator, hatch, cached
 * renderers, shadow, attached UI and a TankEventController acting together. The constructor
 * gathers these parts, and the public methods fan each request out to them. Particle effects reach
 * the event controller through MightPlayParticle, whether from Fire, Damage or animation events on
 * the tank. MightPlayParticle tags each effect with the grade that the last PlayAnimation call
 * derived from rarity. Crew animation follows the tank's animation only between MountCrew and
 * UnmountCrew.
 */
using System;
using UnityEngine;
using Tiger.InGame.TankAnimation;
using Tiger.InGame.UI;

namespace Tiger.InGame
{
	public class TankView : IDisposable
	{
		private GameObject tank;
		private TankAnimator animator;
		/// <summary>
		/// Set by PlayAnimation: rarity below 4 gives 0, and 4 or more gives 1. For example, rarity
		/// 3 gives 0 and rarity 5 gives 1. It stays 0 until the first PlayAnimation call.
		/// </summary>
		private int effectGrade;
		private Renderer[] renderers;
		private TankShadow shadow;
		/// <summary>
		/// Stays null until MountCrew runs. While it is set, Play, Stop, Pause, Resume and the save
		/// and load of animator parameters are repeated on it.
		/// </summary>
		private TankAnimator crewAnimator;
		private TankEventController eventController;

		public TankView(uint tankInfoUid,
		                GameObject tank,
		                TankLocatorList locatorList,
		                TankEffectController effectController,
		                TankEventBuilder eventBuilder,
		                TankAttachUI optionAttachUI = null)
		{
			IsDisposed = false;
			this.tank = tank;

			//각 compnent
			animator = new TankAnimator(tank,TankAnimatorExtensions.GetTankAnimationParameter(TankAnimatorExtensions.AnimatorMode.Stop));
			if(null != locatorList){
				Transform locator = null;

				// If a locator is not found, its property stays null and FocusToCrew falls back to
				// the tank's own transform.
				if(locatorList.FindByUid(18u,out locator)){
					CenterLocator = locator;
				}
				if(locatorList.FindByUid(13u,out locator)){
					TopLocator = locator;
				}
			}

			// The builder receives this view before the controller is created from it.
			eventController = TankEventController.Create(eventBuilder.SetTankView(this));
			TankAnimationEventReceiver receiver = tank.GetComponent<TankAnimationEventReceiver>();
			if(null != receiver) {
				// Animation events raised on the tank go through MightPlayParticle, the same path
				// that Fire and Damage use.
				receiver.AddOnAnimationEvent(new TankAnimationEvent(MightPlayParticle));
			}

			Hatch = new TankHatch(tank,tankInfoUid);
			// Renderers are collected once here, so children added later are not affected by
			// SetVisible.
			renderers = this.tank.GetComponentsInChildren<Renderer>();
			shadow = this.tank.GetComponentInChildren<TankShadow>();
			attachUI = optionAttachUI;
			FocusToCrew = (null == CenterLocator) ? tank.transform : CenterLocator;
		}


		~TankView()
		{
			// Dispose runs again from the finalizer. Its null checks skip any part an earlier call
			// already released.
			Dispose();
		}

		private TankView() {}

		public GameObject gameObject { get { return tank; } }
		public Transform CenterLocator { get; private set; }
		public Transform TopLocator { get; private set; }
		public Transform FocusToCrew { get; private set; }

		public ITankAnimatorParameterAccessor AnimatorParameter { get { return animator; } }
		public TankAttachUI attachUI { get; private set; }

		public TankHatch Hatch { get; private set; }

		public bool IsDisposed { get; private set; }


		/// <summary>
		/// 탱크 애니메이션 Parameter값 설정(TankAnimatorParameter 값고 동기화에 주의)
		/// TankAnimatorParameter에 선언되지 않은 값은 동작하지 않음
		/// TankAnimatorParameter 편집은 Tank_animation.controller 편집을 참조할 것
		/// </summary>
		/// <param name="parameter">Parameter.</param>
		public void SetAnimatorParameter(ITankAnimatorParameter parameter){
			animator.SetParameter(parameter);
		}

		/// <summary>
		/// 탱크 애니메이션 Trigger값 설정
		/// </summary>
		/// <param name="trigger">Trigger.</param>
		public void InvokeTrigger(TankAnimationTrigger trigger){
			animator.Trigger(trigger);
		}

		#region public

		public void SetVisible(bool isVisible)
		{
			for (var i = 0; i < renderers.Length; i++) renderers[i].enabled = isVisible;
			Hatch.SetVisible(isVisible);
			if(false == isVisible){
				// Only hiding touches the event controller. Showing the tank again does not
				// restart effects that were stopped here.
				eventController.StopOnInvisible();
			}
			if(null != attachUI) {
				attachUI.SetVisible(isVisible);
			}
		}

		public bool GetVisible()
		{
			if (false == gameObject.GetActive() || null == renderers || renderers.Length <= 0)
				return false;
			
			// The first renderer stands for all of them, because SetVisible always sets every
			// renderer to the same value.
			return renderers[0].enabled;
		}

		public void SetVisibleCrew(bool isVisible)
		{
			Hatch.SetVisible(isVisible);
		}

		public void SetEnableShadow(bool isEnable)
		{
			if ( null == shadow )
				return ;
			shadow.enabled = isEnable;
			if (!isEnable)
			{
				shadow.ResetShadowTransform();
			}
		}

		public void Fire()
		{
			MightPlayParticle(0);
		}

		public void Damage()
		{
			MightPlayParticle(12);
		}

		public void PlayCommonEffect(uint commonEffectUid){
			eventController.PlayCommon(commonEffectUid);
		}

		public void StopCommonEffect(uint commonEffectUid){
			eventController.StopCommon(commonEffectUid);
		}

		
		public void PlayAnimation(TankAnimationID id,int rarity, float normalizedTime = 0f)
		{
			// Events are stopped before the animator null check, so they stop even when no
			// animation plays.
			eventController.StopOnPlayAnimation();
			if(null == animator)
				return;
			animator.Play(id, normalizedTime);
			effectGrade = 4 > rarity ? 0 : 1;

			if (null != crewAnimator) crewAnimator.Play(id, normalizedTime);
		}

		/// <summary>
		/// 전차 및 승무원에 의해 실행중인 모든 이펙트 중단
		/// </summary>
		public void StopAllEffect(){
			eventController.StopAll();
		}

		/// <summary>
		/// 전차 및 승무원 애니메이션 중단
		/// </summary>
		public void StopAnimation(){
			eventController.StopAll();
			if( null == animator)
				return;
			animator.Stop();
			if (null != crewAnimator) crewAnimator.Stop();
		}

		public void PauseAnimation()
		{
			if( null == animator)
				return;
			animator.Pause();
			if (null != crewAnimator) crewAnimator.Pause();
		}

		public void ResumeAnimation()
		{
			if( null == animator)
				return;
			animator.Resume();
			if (null != crewAnimator) crewAnimator.Resume();
		}

		public bool IsFinishAnimation()
		{
			if( null == animator)
				return true;
			return animator.IsPlayFinished();
		}

		public void MountCrew(IMountableCharacter crew)
		{
			if (null == crew)
				return;
			
			crewAnimator = crew.CreateAnimationController();
			if( null != crew.Head )
				FocusToCrew = crew.Head;
			Hatch.MightMount(crew);
			// The new crew's hatch visibility is matched to the tank's current visibility.
			Hatch.SetVisible(GetVisible());
		}

		public void UnmountCrew()
		{
			Hatch.Unmount();
			// Restores the same focus fallback the constructor uses.
			FocusToCrew = (null == CenterLocator) ? tank.transform : CenterLocator;
			crewAnimator = null;
		}
		#endregion
		#region private

		private void MightPlayParticle(int id)
		{
			// The grade passed here is whatever the most recent PlayAnimation call set.
			eventController.Play(id,effectGrade);
		}

		public void Dispose()
		{
			FocusToCrew = null;
			if(null != crewAnimator) {
				crewAnimator.Dispose();
				crewAnimator = null;
			}
			if(null != attachUI) {
				TankAttachUI.Release(attachUI);
				attachUI = null;
			}
			tank = null;
			if(null != animator) {
				animator.Dispose();
				animator = null;
			}
			renderers = null;

			// Only the crew animator, attached UI, tank, animator and renderers are released. The
			// event controller and shadow remain referenced.
			IsDisposed = true;

		}
		#endregion

		public void ResetBeforeExtraAttack(int rarity)
		{
			// Saves both animators' parameters and stops events while keeping a log.
			// ResetAfterExtraAttack loads those parameters and replays from the log, so the two
			// calls are meant to be made as a pair.
			animator.SaveAnimatorParam();
			if (null != crewAnimator) crewAnimator.SaveAnimatorParam();
			eventController.StopLeaveLog();
			PlayAnimation(TankAnimationID.Stop, rarity);
		}

		public void ResetAfterExtraAttack(int rarity)
		{
			animator.LoadAnimatorParam();
			if (null != crewAnimator) crewAnimator.LoadAnimatorParam();
			eventController.PlayFromLog();
			PlayAnimation(TankAnimationID.Stop, rarity);
		}

		public void PauseEffect()
		{
			eventController.Pause();
		}

		public void ResumeEffect()
		{
			eventController.Resume();
		}

	    public TankAnimationID GetTankAnimID()
	    {
	        // After Dispose, and whenever the animator is null, this returns Nil.
	        if (null == animator)
	            return TankAnimationID.Nil;
	        return animator.PlayingID;
	    }


		public void ResetGauge()
		{
			// Has no effect when no attached UI was given or it has already been released.
			if (null != attachUI) 
				attachUI.ResetGauge();
		}
	}
}
