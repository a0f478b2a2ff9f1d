/*
 * Component on the cutscene prefab that holds the slots tanks are placed into; each slot pairs a
 * parent transform with a CinemaDirector actor track. The attacker has one slot. Own-other,
 * rival-target and rival-other slots are lists, each with its own counter, so the n-th successful
 * call for a list takes entry n. The counters only grow in this class. It also starts voice
 * loading. On Awake it builds views for preset special tanks and disposes them when destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Sound;
using UnityEngine;


namespace Tiger.InGame
{
	/// <summary>
	/// 追撃演出のカットシーンでのTank位置取得クラス
	/// </summary>
	public class ExtraAttackTankPositionAccessr : MonoBehaviour
	{
		[Serializable]
		public class TankActor
		{
			public Transform					_targetParent;
			public CinemaDirector.ActorTrackGroup	_actorTrack;
		}

		[Serializable]
		public class ExAttackSpTank
		{
			public GameObject _tank;
			public uint		_tankInfoUid;
		}
 
		[SerializeField]
		private TankActor		_ownAtacker;

		[SerializeField]
		private List<TankActor>	_ownOther;

		[SerializeField]
		private List<TankActor>	_rivalTarget;

		[SerializeField]
		private List<TankActor>	_rivalOther;

		[SerializeField]
		private List<ExAttackSpTank>	_spTank ;

		[SerializeField]
		private Transform		_ownBgPos;

		[SerializeField]
		private Transform		_rivalBgPos;

		[SerializeField]
		private CinemaDirector.Cutscene	_cutscene;




		int _setedOtherNum;
		int _setedRivalTargetNum;
		int _setedRivalNum;

		/// <summary>
		/// Only its initial true is ever set in this class, so SetBgParent picks _ownBgPos.
		/// </summary>
		bool	_isAttackerOwn = true;
		bool	_isVoiceLoaded;
		private List<ExtraAttackTankView> _tankViewList = new List<ExtraAttackTankView>();

		public CinemaDirector.Cutscene Cutscene
		{
			get { return _cutscene; }
		}

		public bool isVoiceLoaded { get { return _isVoiceLoaded; } }

		public void Awake()
		{
			CreateSpTankView();
		}
		public void OnDestroy()
		{
			for ( int ii = 0; ii < _tankViewList.Count; ++ ii )
			{
				_tankViewList[ii].Dispose();
			}
			_tankViewList.Clear();
		}

		public void SetAttackerParent(Transform transform)
		{
			if ((_ownAtacker		== null) ||
				(_ownAtacker._targetParent	== null))
			{
				return;
			}

			// Attacker placement quietly does nothing when the slot, its parent or its track is
			// missing.
			if (_ownAtacker._actorTrack == null) { return; }

			transform.parent = _ownAtacker._targetParent;
			_ownAtacker._actorTrack.Actor = transform;
		}

		public bool SetOwnOtherParent(Transform transform)
		{
			// The counter advances only on success, so after a failure the next tank tries the
			// same entry again. For example, once a two-entry list is full, every further call
			// fails.
			bool ret = SetCinemaDirectorActor(transform, _ownOther, _setedOtherNum);
			if (ret == false) { return false; }
			_setedOtherNum ++;

			return true;
		}

		public bool SetRivalTargetParent(Transform transform)
		{
			bool ret = SetCinemaDirectorActor(transform, _rivalTarget, _setedRivalTargetNum);
			if (ret == false) { return false; }
			_setedRivalTargetNum ++;

			return true;
		}

		public bool SetRivalOtherParent(Transform transform)
		{
			bool ret = SetCinemaDirectorActor(transform, _rivalOther, _setedRivalNum);
			if (ret == false) { return false; }
			_setedRivalNum ++;

			return true;
		}

		public bool IsNeedTarget()
		{
			// With no target slots configured, the controller skips its target pass and places
			// every rival as an other.
			return (_rivalTarget != null) && (0 < _rivalTarget.Count);
		}

		public void SetBgParent(Transform transform)
		{
			transform.parent = _isAttackerOwn == true ? _ownBgPos : _rivalBgPos;
		}

		/// <summary>
		/// ボイスをロードする
		/// </summary>
		/// <param name="groupId"></param>
		public void LoadVoiceGroup(int groupId)
		{
			// Group 0 means no voice to load, so the flag is set immediately.
			if (groupId == 0)
			{
				_isVoiceLoaded = true;
			}
			else
			{
				StartCoroutine(LoadVoice(groupId));
			}
		}

		private IEnumerator LoadVoice(int groupId)
		{
			// The flag is set only after SoundManager.Load's coroutine has finished.
			yield return StartCoroutine(SoundManager.Load(groupId));

			_isVoiceLoaded = true;
		}

		//Actor
		private bool SetCinemaDirectorActor(Transform transform, List<TankActor> list, int seted)
		{
			// seted is the list's counter. For example, a list of 2 with seted 2 fails, and the
			// caller hides that tank.
			if (list == null || list.Count <= seted) { return false; }

			TankActor actor = list[seted];

			if (actor == null || actor._targetParent == null)
			{
				return false;
			}

			transform.parent = actor._targetParent;
			actor._actorTrack.Actor = transform;

			return true;
		}

		private void CreateSpTankView()
		{
			if ( null == _spTank )
			{
				return;
			}
			for ( int ii = 0; ii < _spTank.Count; ++ ii )
			{
				if ( null == _spTank[ii] )
				{
					continue;
				}
				// Entries without a tank object, without any child, or with a zero uid are
				// skipped. The view wraps the tank's first child.
				if ( null == _spTank[ii]._tank || _spTank[ii]._tank.transform.childCount <= 0 )
				{
					continue;
				}
				if ( _spTank[ii]._tankInfoUid == 0 )
				{
					continue;
				}

				// Tankビューの作成
				ExtraAttackTankView tankView = new ExtraAttackTankView(
					_spTank[ii]._tankInfoUid,
					_spTank[ii]._tank.transform.GetChild(0).gameObject );
				if ( null != tankView )
				{
					_tankViewList.Add( tankView );
				}
			}
		}
	}
}
