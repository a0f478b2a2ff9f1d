/*
 * Routes a tank's animation events and effect requests. Create hands a new instance to the
 * builder's CarryIn, and since the constructor is private, Create is the only way to build one.
 * Initialize supplies the locator list, effect controller and event table used later. Play turns
 * an animation event id into an index into that table. PlayCommon and StopCommon look up a common
 * effect row and resolve its attach point through the locator list, and the other methods pass
 * straight to the effect controller.
 */
using System;
using UnityEngine;
using DBaccessor;

namespace Tiger.InGame {
	/// <summary>
	/// 戦車で使うアニメーションイベント処理を担う.
	/// </summary>
	public class TankEventController {
		private uint tankInfoUid;
		private TankLocatorList locatorList;
		private TankEffectController effectController;
		private ITankEvent[] events;

		private TankEventController() {
		}

		public static TankEventController Create(TankEventBuilder eventBuilder) {
			TankEventController controller = new TankEventController();
			eventBuilder.CarryIn(controller);

			return controller;
		}

		public void Initialize(
								uint tankInfoUid, 
								TankLocatorList locatorList, 
								TankEffectController effectController,
								ITankEvent[] events) {
			this.tankInfoUid = tankInfoUid;
			this.locatorList = locatorList;
			this.effectController = effectController;
			this.events = events;
		}

		/// <summary>
		/// TankCommonEffectテーブルのデータに基づいて、エフェクトを再生します. 
		/// </summary>
		public void PlayCommon(uint commonEffectUid) {
			var commonEffect = DB.Instance.TankCommonEffect[commonEffectUid];

			// アタッチ先が見つからないなら再生しません.
			UnityEngine.Transform attach = null;
			// FindByUid reports success for locator uids up to 100 even when that name is absent
			// from the hierarchy, so attach can still be null here.
			if(!locatorList.FindByUid(commonEffect.attachTo, out attach)) {
				return;
			}

			effectController.Play(commonEffect.particle, commonEffect.se, (0 != commonEffect.isUseSeFilter), attach);
		}
		public void StopCommon(uint commonEffectUid) {
			var commonEffect = DB.Instance.TankCommonEffect[commonEffectUid];

			// アタッチ先が見つからないなら停止しません.
			UnityEngine.Transform attach = null;
			if(!locatorList.FindByUid(commonEffect.attachTo, out attach)) {
				return;
			}

			effectController.Stop(commonEffect.particle, attach);
		}

		/// <summary>
		/// int型のTankAnimationEventIDを受けて、アニメーションイベントの再生を行います.
		/// </summary>
		public void Play(int id, int effectGrade) {
			uint eventID = 0;

			// Unity2017xではenumの範囲外もId扱いになるが、
			// 2018xになるとenumの範囲外をId扱いしない為、
			// 範囲外チェックを事前に行うようにする.
			if (!Enum.IsDefined(typeof(TankAnimationEventID), id)) {
				return;			
			}

			eventID = TankEvent.GetEventID(id);
			// Event id 0 means no event, and ids at or past the array length are ignored instead
			// of indexing out of range.
			if(eventID == 0 || events.Length <= eventID) {
				return;
			}

			events[eventID].Execute(id, effectGrade);
		}

		public void StopAll() {
			effectController.Stop();
		}
		/// <summary>
		/// 戦車演出でアニメーション再生開始時に止める
		/// エフェクトのみを停止させます。
		/// </summary>
		public void StopOnPlayAnimation() {
			// エフェクトのみ止める際はDBのparticle+sound=200001と固定しています。
			effectController.Stop(200001);
		}
		public void StopOnInvisible() {
			// エフェクトのみ止める際はDBのparticle+sound=200001と固定しています。
			effectController.Stop(200001);
		}

		public void Pause() {
			effectController.Pause();
		}
		public void Resume() {
			effectController.Resume();
		}
		public void StopLeaveLog() {
			effectController.StopLeaveLog();
		}
		public void PlayFromLog() {
			effectController.PlayFromLog();
		}
	}
}
