/*
 * Runs the follow-up attack cutscene. It borrows the battle's tank views and skydome, puts them
 * into the slots of a cutscene prefab, plays it, and puts everything back afterwards. Calls go in
 * order. PreLoad starts async loading of the cutscene and field resources. Once IsLoaded is true,
 * Prepare instantiates the prefab, backs up each borrowed transform into a per-track slot and
 * reparents it. CutscenePlay activates the prefab and plays it. CutsceneFinish restores each
 * backed-up transform, resets animators, detaches cutscene actors, and destroys or unloads what
 * Prepare and PreLoad created.
 */
using UnityEngine;

using CinemaDirector;

namespace Tiger.InGame
{
	/// <summary>
	/// 追撃演出のカットシーンコントローラー
	/// </summary>
	public class ExtraAttackCutsceneController
	{
		/// <summary>
		/// Each value indexes a slot in _controlledTransform. Own tanks use TANK_A to TANK_E, rival
		/// tanks RIVAL_A to RIVAL_E, and the skydome FIELD. MAX is the slot count, 11.
		/// </summary>
		public enum CUTSCENE_TRACK : int
		{
			TANK_A = 0,
			TANK_B,
			TANK_C,
			TANK_D,
			TANK_E,
			RIVAL_A,
			RIVAL_B,
			RIVAL_C,
			RIVAL_D,
			RIVAL_E,
			FIELD,
			MAX,
		}

		/// <summary>
		/// Saved state of one borrowed object: its original parent, local pose, active flag and
		/// tank view. RestoreTransform uses it to undo the cutscene's reparenting.
		/// </summary>
		private class CutsceneActor
		{
			public Transform		parent;
			public Transform		transform;
			public TankView			tankView;
			public Vector3			positionbuckup;
			public Quaternion		rotationBuckup;
			public bool				active;
		}

		GameObject						_prefabObject;
		Cutscene						_cutscene;
		ExtraAttackTankPositionAccessr	_accessr;

		/// <summary>
		/// One backup per track. A null slot means nothing was borrowed on that track, and
		/// RestoreTransform skips it.
		/// </summary>
		CutsceneActor[]					_controlledTransform = new CutsceneActor[(int)CUTSCENE_TRACK.MAX];

		bool				isTankControlled;
		ExtraAttackResourceLoader	_loader;
		SkydomeRotation		_skydome;
		bool				isUseRivalField;
		/// <summary>
		/// PreLoad sets this to the inverse of the simple-field flag, so the skydome is shown only
		/// with the full field.
		/// </summary>
		bool				_isUseSkyDome = true;
		bool				_isSimpleField;

		
		/// <summary>
		/// Transformをバックアップ
		/// </summary>
		/// <param name="track"></param>
		/// <param name="transform"></param>
		void BuckupTransform(CUTSCENE_TRACK track, Transform transform, TankView tankView = null)
		{
			// An existing slot object is reused, and its previous backup is overwritten.
			int t = (int)track;

			//確保していなかったら確保
			if (_controlledTransform[t] == null)
			{
				_controlledTransform[t] = new CutsceneActor();
			}

			_controlledTransform[t].parent				= transform.parent;
			_controlledTransform[t].transform			= transform;
			_controlledTransform[t].tankView			= tankView;
			_controlledTransform[t].positionbuckup		= transform.localPosition;
			_controlledTransform[t].rotationBuckup		= transform.localRotation;
			_controlledTransform[t].active				= transform.gameObject.activeSelf;

			// On a simple field the tank's shadow is turned off while it is borrowed;
			// RestoreTransform turns it back on.
			if (_isSimpleField && tankView != null)
			{
				tankView.SetEnableShadow(false);
			}
		}

		/// <summary>
		/// Transformを復元
		/// </summary>
		/// <param name="track"></param>
		void RestoreTransform(CUTSCENE_TRACK track)
		{
			int t = (int)track;
			if (_controlledTransform[t] == null) { return; }

			// The parent is restored before the local position and rotation, so those saved values
			// apply relative to the original parent again.
			_controlledTransform[t].transform.parent			= _controlledTransform[t].parent;
			_controlledTransform[t].transform.localPosition		= _controlledTransform[t].positionbuckup;
			_controlledTransform[t].transform.localRotation		= _controlledTransform[t].rotationBuckup;
			_controlledTransform[t].transform.gameObject.SetActive(_controlledTransform[t].active);

			if (_isSimpleField && _controlledTransform[t].tankView != null)
			{
				_controlledTransform[t].tankView.SetEnableShadow(true);
			}
		}

		/// <summary>
		/// Transformを取得
		/// </summary>
		/// <param name="track"></param>
		/// <returns></returns>
		Transform GetTransform(CUTSCENE_TRACK track)
		{
			// Unlike RestoreTransform there is no null check here, so the track must have been
			// backed up first.
			return _controlledTransform[(int)track].transform;
		}

		/// <summary>
		/// ロード完了しているか
		/// </summary>
		/// <returns></returns>
		public bool IsLoaded()
		{
			// Before PreLoad, and after CutsceneFinish has unloaded the loader, both load queries
			// report false.
			if (_loader == null) { return false; }
			return _loader.IsLoaded;
		}

		/// <summary>
		/// ロード中か
		/// </summary>
		/// <returns></returns>
		public bool IsLoading()
		{
			if (_loader == null) { return false; }
			return _loader.IsLoading;
		}

		/// <summary>
		/// ボイスのロードが終わったか
		/// </summary>
		/// <returns></returns>
		public bool IsLoadedVoice()
		{
			// _accessr is only set in Prepare, so this may be asked only after Prepare succeeded.
			return _accessr.isVoiceLoaded;
		}

		/// <summary>
		/// 追撃再生中か
		/// </summary>
		/// <returns></returns>
		public bool IsCutscenePlaying()
		{
			// Playing means a cutscene exists and its state is anything other than Inactive.
			if (_cutscene == null || (_cutscene.State == Cutscene.CutsceneState.Inactive))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// プレロード
		/// </summary>
		/// <param name="cutsceneUId"></param>
		/// <param name="isSimpleField"></param>
		/// <param name="isUseRival"></param>
		public void PreLoad(uint cutsceneUId, bool isSimpleField, bool isUseRival)
		{
			//背景取ってくる
			uint stageId = DBaccessor.DB.Instance.BattleStageParam[BattleManager.Instance.BattleStageParamUid].beginWave;
			// The background comes from the stage's beginning wave. The chain is stage param, then
			// begin wave, then background group, then background param, which holds both a simple
			// and a full field prefab.
			uint bgGroupId = DBaccessor.DB.Instance.BattleWaveParam.get_backGround(stageId);
			DBaccessor.BATTLEBACKGROUNDPARAM bgParam = DBaccessor.DB.Instance.BattleBackGroundParam[bgGroupId];

			uint fieldPrefabId = isSimpleField ? bgParam.eventFieldSimplePrefab : bgParam.eventFieldPrefab;

			isUseRivalField = isUseRival;

			_loader = new ExtraAttackResourceLoader();

			_loader.SetLoadTargetsFromUid(cutsceneUId, fieldPrefabId);
			// Loading runs asynchronously. IsLoaded must be true before Prepare, because Prepare
			// builds its entity from this loader.
			_loader.LoadAsync();

			_isSimpleField		= isSimpleField;
			_isUseSkyDome		= !_isSimpleField;
		}

		/// <summary>
		/// カットシーン演出の準備
		/// </summary>
		/// <param name="attacker"></param>
		/// <param name="target"></param>
		/// <returns></returns>
		public bool Prepare(Actor	attacker,
							Actor	target,
							int		voiceGroupId)
		{
			TeamID ownTeamID	= attacker.JoinTeam.teamId;
			// The rival side is whichever team the attacker does not belong to.
			TeamID rivalTeamID	= (ownTeamID == TeamID.Own) ? TeamID.Rival : TeamID.Own;

			// バトルマネージャ
			TeamInfo	teamInfo	= BattleManager.Instance.Info.Team;
			BattleView	views		= BattleManager.Instance.Views;

			
			ExtraAttackResourceEntity entity = _loader.CreateEntity();

			//Prefab作る
			_prefabObject		= GameObject.Instantiate(entity.prefabExtraAttack);
			// The prefab stays inactive until CutscenePlay, so nothing shows while tanks are being
			// placed.
			_prefabObject.gameObject.SetActive(false);

			_accessr = _prefabObject.GetComponent<ExtraAttackTankPositionAccessr>();
			// A prefab without the accessor makes Prepare return false before any tank is borrowed
			// or animator reset.
			if (_accessr == null) { return false; }

			_cutscene			= _accessr.Cutscene;

			ResetTankAnimatorParameter(false);

			// Marks that animators were reset for the attack, so CutsceneFinish runs the
			// after-attack reset.
			isTankControlled = true;

			//行列の設定していく
			Actor[]	memberList;
			int		memberNum;
			TankView	tankView;
			Transform	tankTransform;

			// 自分側のTankのCutsceneへの設定
			memberList = teamInfo.GetMembers(ownTeamID);
			memberNum = memberList.Length;
			// The track advances for every non-null member, even ones hidden below, because the
			// backup is taken before any hiding. For example, members {A, null, B} use TANK_A and
			// TANK_B.
			CUTSCENE_TRACK currentTrack = CUTSCENE_TRACK.TANK_A;
			for (int i = 0; i < memberNum; i ++)
			{
				if (memberList[i] == null) { continue; }

				tankView = views.GetTankView(memberList[i]);
				tankTransform = tankView.gameObject.transform;

				BuckupTransform(currentTrack, tankTransform, tankView);
				currentTrack++;

				// A knocked-out tank already playing Crash is backed up but hidden. Restoring
				// brings back its saved active flag.
				if (memberList[i].IsKnockOut && tankView.GetTankAnimID() == TankAnimationID.Crash)
				{
					tankView.gameObject.SetActive(false);
					continue;
				}

				if (memberList[i] == attacker)
				{
					_accessr.SetAttackerParent(tankTransform);
				}
				else
				{
					// When the prefab has no free own-side slot left, the tank is hidden instead
					// of placed.
					if (!_accessr.SetOwnOtherParent(tankTransform))
					{
						tankView.gameObject.SetActive(false);
						continue;
					}
				}

				// A zero local pose puts the tank exactly on its slot's parent transform.
				tankTransform.localPosition	= Vector3.zero;
				tankTransform.localRotation	= Quaternion.identity;
			}

			// ターゲット側のTankのCutsceneへの設定
			memberList = teamInfo.GetMembers(rivalTeamID);
			memberNum = memberList.Length;
			currentTrack = CUTSCENE_TRACK.RIVAL_A;
			int targetIndex = -1;

			// The target is placed first, so it gets the first RIVAL track and a target slot.
			// targetIndex stays -1 when the target is not in the rival team or the prefab has no
			// target slots; every rival then goes through the second loop.
			if (_accessr.IsNeedTarget())
			{
				//まずターゲットを設定する
				for (int i = 0; i < memberNum; i ++)
				{
					if (memberList[i] == null) { continue; }

					if (memberList[i] != target)
					{
						continue;
					}

					tankView = views.GetTankView(memberList[i]);
					targetIndex = i;

					tankTransform = tankView.gameObject.transform;

					BuckupTransform(currentTrack, tankTransform, tankView);
					currentTrack++;

					// Unlike the own-team loop, the slot is claimed before the knock-out check, so
					// a crashed target still uses up a target slot.
					if (_accessr.SetRivalTargetParent(tankView.gameObject.transform) == false)
					{
						tankView.gameObject.SetActive(false);
						continue;
					}

					if (memberList[i].IsKnockOut && tankView.GetTankAnimID() == TankAnimationID.Crash)
					{
						tankView.gameObject.SetActive(false);
						continue;
					}

					tankTransform.localPosition	= Vector3.zero;
					tankTransform.localRotation	= Quaternion.identity;
				}
			}

			//残りのターゲットいない方を設定する
			for (int i = 0; i < memberNum; i ++)
			{
				if (memberList[i] == null ||
					targetIndex == i)
				{
					continue;
				}

				tankView = views.GetTankView(memberList[i]);

				tankTransform = tankView.gameObject.transform;

				BuckupTransform(currentTrack, tankTransform, tankView);
				currentTrack++;

				// Here too the slot is claimed before the knock-out check, so a crashed rival
				// consumes one of the prefab's other-rival slots.
				if (_accessr.SetRivalOtherParent(tankTransform) == false)
				{
					tankView.gameObject.SetActive(false);
					continue;
				}

				if (memberList[i].IsKnockOut && tankView.GetTankAnimID() == TankAnimationID.Crash)
				{
					tankView.gameObject.SetActive(false);
					continue;
				}

				tankTransform.localPosition	= Vector3.zero;
				tankTransform.localRotation	= Quaternion.identity;
			}

			// 片側のスクロールのみ停止

			MapScroll	mapScroll	= views.GetMap(TeamID.Own);
			// Only the own side's map scroll is stopped; CutsceneFinish enables it again.
			mapScroll.enabled		= false;

			// BGの貼り付け
			Transform	bgTransform;
			// A new instance of the loaded field prefab is placed at the accessor's background
			// anchor with a zero local pose.
			bgTransform = GameObject.Instantiate(entity.prefabFielde).transform;
			_accessr.SetBgParent(bgTransform);
			bgTransform.localPosition	= Vector3.zero;
			bgTransform.localRotation	= Quaternion.identity;

			// スカイドームの設定
			_skydome = views.GetSkydome(isUseRivalField ? TeamID.Rival : TeamID.Own);
			if (_skydome != null)
			{
				_skydome.gameObject.SetActive(_isUseSkyDome);

				bgTransform	= _skydome.gameObject.transform;

				BuckupTransform(CUTSCENE_TRACK.FIELD, bgTransform);

				_accessr.SetBgParent(bgTransform);
				bgTransform.localPosition = Vector3.zero;
				bgTransform.localRotation = Quaternion.identity;
				
			}

			// Voice loading starts last, and IsLoadedVoice reports when it is done; a group id of
			// 0 counts as loaded at once.
			_accessr.LoadVoiceGroup(voiceGroupId);

			return true;
		}

		/// <summary>
		/// カットシーン再生
		/// </summary>
		public void CutscenePlay()
		{
			_prefabObject.gameObject.SetActive(true);

			_cutscene.Play();
		}

		/// <summary>
		/// カットシーン終了後の後始末
		/// </summary>
		public void CutsceneFinish()
		{
			BattleView	views = BattleManager.Instance.Views;

			// 片側のスクロールのみ停止を戻す

			MapScroll	mapScroll	= views.GetMap(TeamID.Own);
			mapScroll.enabled		= true;

			// Restores every track backed up for this cutscene, then clears its slot.
			for(CUTSCENE_TRACK currentTrack = CUTSCENE_TRACK.TANK_A; currentTrack < CUTSCENE_TRACK.MAX; currentTrack ++)
			{
				RestoreTransform(currentTrack);
				_controlledTransform[(int)currentTrack] = null;
			}

			if (isTankControlled)
			{
				// Runs only when Prepare got past the accessor check and did the before-attack
				// reset.
				ResetTankAnimatorParameter(true);
			}

			if (_cutscene != null)
			{
				// The borrowed transforms are detached from every actor track group before Stop,
				// so the cutscene no longer refers to the tanks that were just restored.
				TrackGroup[] groups = _cutscene.GetTrackGroups();

				ActorTrackGroup group = null;
				for (int i = 0; i < groups.Length; i ++)
				{
					group = (groups[i] as ActorTrackGroup);
					if (group != null)
					{
						group.Actor = null;
					}
				}

				_cutscene.Stop();
			}

			if (_skydome != null)
			{
				_skydome.gameObject.SetActive(true);
				_skydome = null;
			}

			if (_prefabObject != null)
			{
				_prefabObject.gameObject.SetActive(false);
				GameObject.Destroy(_prefabObject);
				_prefabObject = null;
			}

			// The loader is unloaded and dropped only if it finished loading; otherwise the field
			// keeps its reference.
			if (_loader != null && _loader.IsLoaded)
			{
				_loader.Unload();
				_loader = null;
			}
 
			_cutscene = null;
		}

		private void ResetTankAnimatorParameter(bool isAttackFinish)
		{
			BattleView	views = BattleManager.Instance.Views;
			TeamInfo	teamInfo = BattleManager.Instance.Info.Team;

			TankView	tankView;

			// Goes through every TeamID value from Own to Rival, skipping empty slots and
			// knocked-out tanks playing Crash. Each remaining tank gets the before-attack or
			// after-attack reset with its commander's rarity.
			for (TeamID teamID = TeamID.Own; teamID <= TeamID.Rival ; teamID++)
			{
				Actor[]	memberList = teamInfo.GetMembers(teamID);
				int	memberNum = memberList.Length;
				for (int i = 0; i < memberNum; i++)
				{
					if (memberList[i] == null)
					{
						continue;
					}

					tankView = views.GetTankView(memberList[i]);

					if (memberList[i].IsKnockOut && tankView.GetTankAnimID() == TankAnimationID.Crash)
					{
						continue;
					}

					if (isAttackFinish)
					{
						tankView.ResetAfterExtraAttack(memberList[i].CommanderRarity);
					}
					else
					{
						tankView.ResetBeforeExtraAttack(memberList[i].CommanderRarity);
					}
				}
			}
		}
	}
}
