/*
 * Pairs one particle effect with one sound effect that start, pause and stop together. Play stops
 * whatever is already running, spawns the particle under the given transform, optionally runs a
 * callback on every late update while the particle lives, and then starts the sound. Stop ends
 * playback but keeps the uid and transform that IsEqual compares, while Release clears those.
 */
using System;
using Tiger.Common;
using DBaccessor;
using Sound;
using UnityEngine;
using UniRx;

namespace Tiger.InGame
{
	public class RuntimeEffectEmitter{
		public delegate void ParticleUpdate( Effect effect );
		/// <summary>
		/// Warms up effects by creating generateCount copies of every uid in the effect list and
		/// stopping each at once; 3 uids with generateCount 2 create 6 effects.
		/// </summary>
		public static void CreateParticles( uint generateCount = 1 ){

			uint[] uidArray = DBaccessor.DB.Instance.EffectList.GetUIDArray();
			for( uint i = 0; i < uidArray.Length; ++i ){

				uint particleUid = uidArray[i];
				for (int j = 0; j < generateCount; ++j) {


					Effect particle = Effect.Create( particleUid );
					particle.Stop(false, true);
				}

			}
		}
		public bool IsEqual( uint particleUid, Transform attachTo){
			return (this.particleUid == particleUid && locator == attachTo);
		}
		public bool IsEqual( uint particleUid){
			return this.particleUid == particleUid;
		}
		public bool IsAlive(){
			return IsAliveParticle ();
		}
		public bool Play(uint particleUid, uint seUid, bool isUseSeFilter, Transform attachTo, ParticleUpdate optAction = null ){
			// Stop nulls both particle and se, so the null checks further down always hold after
			// this step.
			if ((null != particle) || (null != se)) {
				Stop ();
			}

			// A uid of 0 returns false after the stop, so playing 0 just ends the current
			// playback.
			if (0 == particleUid) {
				return false;
			}
			if (null == particle) {
				particle = PlayParticle(particleUid);
				particle.transform.SetParent( attachTo, false );
				// Scale is reset to one, then replaced by the local scale of an effect_controller
				// child when the attach target has one.
				particle.transform.localScale = Vector3.one;
				if( attachTo != null ){
					Transform effectController = attachTo.Find( "effect_controller");
					if( effectController != null ){
						particle.transform.localScale = effectController.localScale;
					}
				}

				if (null != optAction) {
					// AddTo also binds the subscription to the particle's lifetime, alongside the
					// explicit disposal in DisposeActionStream.
					streamDisposer = Observable.EveryLateUpdate ().Subscribe( (_) => {
						UpdateParticleAction( optAction );
					}).AddTo( particle );
				}
				locator = attachTo;

				this.particleUid = particleUid;
				if (null == se) {
					se = PlaySE( seUid, isUseSeFilter );
				}
			}

			return true;
		}
		public bool Play(uint particleUid, uint seUid, bool isUseSeFilter, Vector3 worldPosition, ParticleUpdate action = null ){
			// Plays unparented, so no effect_controller scale applies, then moves the particle to
			// the world position.
			bool isSuccess = Play (particleUid, seUid, isUseSeFilter, null, action);
			if (null != particle) {
				particle.transform.position = worldPosition;
			}
			return isSuccess;
		}
		public void Pause(){
			if (IsAliveParticle ()) {
				particle.Pause();
			}
			if (null != se) {
				se.Pause( true );
			}
		}
		public void Resume(){
			if (IsAliveParticle ()) {
				particle.Play();
			}
			if (null != se) {
				se.Pause (false);
			}
		}
		public void Stop(){
			if (null != particle) {
				// Stop does not clear locator or particleUid, so IsEqual still matches the last
				// played effect.
				particle.Stop( true, false );
				particle = null;
			}
			if (null != se) {
				se.Stop ();
				se = null;
			}
			DisposeActionStream ();
		}
		/// <summary>
		/// Only particle state is cleared here; the sound is left as it is.
		/// </summary>
		public void Release(){
			if (IsAliveParticle ()) {
				particle.Release ();
			}
			particle = null;
			locator = null;
			particleUid = 0;
			DisposeActionStream ();
		}
		private bool IsAliveParticle(){
			return  (null != particle) && particle.IsAlive ();
		}
		private Effect PlayParticle( uint particleUid){
			return Effect.OneShotPlay ( particleUid, Vector3.zero );
		}
		private CriAtomSource PlaySE( uint seUid, bool isUseDuplicateFilter){
			if (isUseDuplicateFilter) {
				return SoundFilter.instance.PlaySE (seUid);
			} else {
				return SoundManager.PlaySE (seUid);
			}
		}
		private void UpdateParticleAction( ParticleUpdate action ){
			// Frames where the particle is unusable are skipped; once it is no longer alive the
			// subscription disposes itself.
			if (!particle.IsUsable ()) {
				return;
			}

			if (particle.IsAlive ()) {
				if (null != action) {
					action (particle);
				} 
			} else {
				DisposeActionStream ();
			}
		}

		private void DisposeActionStream(){
			if (null != streamDisposer) {
				streamDisposer.Dispose ();
				streamDisposer = null;
			}
		}

		private Effect particle = null;
		private CriAtomSource se = null;
		private Transform locator = null;
		private uint particleUid = 0;
		private System.IDisposable streamDisposer = null;
	}
}
