/*
 * Runs the win or lose scene shown on the result screen. Initialize picks a director prefab
 * resource by outcome, loads it, instantiates it and passes in the result data from
 * ResultData.current. A caller polls IsInitialized and then calls DirectionStart. That restarts
 * the director's camera, fires the character's result trigger and plays the telop with a sound
 * effect. The completion callback is invoked when the telop finishes.
 */
using System.Collections;
using UnityEngine;
using Message;
using AssetBundles;

namespace Tiger.OutGame
{
	public class ResultWinnerDirector : MonoBehaviour
	{
		[SerializeField]
		private uint _overrideCharacterUid = 0;

		[SerializeField, Space]
		private CompositeAnimatorGroup _winTelop = null;

		[SerializeField]
		private CompositeAnimatorGroup _loseTelop = null;

		private GameObject _3dDirectorPrefab = null;
		private WinnerEventLocator _3dDirectorObject = null;
        
		public delegate void OnCompleteEvent();
		private OnCompleteEvent _onComplete;

		private bool _isWin = true;

		public void Initialize(bool isWin, OnCompleteEvent onComplete)
		{
			_isWin = isWin;
			_onComplete = onComplete;

			// The win and lose outcomes each have their own director prefab resource.
			var resId = isWin ? 60100u : 60101u;
			StartCoroutine(LoadDirectionPrefab(resId));
		}

		private IEnumerator LoadDirectionPrefab(uint resId)
		{
			var ab = LoadAssetAsync(resId, typeof(GameObject));
			if (ab == null)
			{
				// If the asset operation or the prefab is missing, the coroutine ends without
				// setup, and IsInitialized stays false.
				yield break;
			}

			yield return new WaitUntil(ab.IsDone);

			var prefab = ab.GetAsset<GameObject>();
			if (prefab == null)
			{
				yield break;
			}

			_3dDirectorPrefab = prefab;
			SetupDirection();
		}

		private void SetupDirection()
		{
			if (_3dDirectorPrefab != null)
			{
				var obj = Instantiate(_3dDirectorPrefab);
                _3dDirectorObject = obj.GetComponent<WinnerEventLocator>();
				if (_3dDirectorObject == null)
				{
					return;
				}

				var bgBlockModels = ResultData.current.BgBlockModels;
				var bgSkydomeModel = ResultData.current.BgSkydomeModel;
				// The first entry of TeamData is used as the winning team.
				var winTeam = !ResultData.current.TeamData.IsNullOrEmpty() ? ResultData.current.TeamData[0] : null;
				var teamTankModels = ResultData.current.TankModels;

				var charaUid = 0u;
				var cameraResId = 0u;
				// A character and camera are chosen only for a win; a loss passes 0 for both.
				if (_isWin)
				{
					charaUid = GetCharacterUid(winTeam);
					cameraResId = GetCameraResId(charaUid);
				}

				_3dDirectorObject.Initialize(bgBlockModels, bgSkydomeModel, teamTankModels, charaUid, cameraResId);
				// The director's own GameObject is activated only after the 3D director has been
				// initialized.
				this.gameObject.SetActive(true);
			}
		}

		private AssetBundles.LoadAssetOperation LoadAssetAsync(uint resId, System.Type type)
		{
			var ab = AssetBundles.AssetBundleManager.LoadAssetAsync(resId, type);
			if (ab == null)
			{
				var fileName = DBaccessor.DB.Instance.ResourceFiles.get_assetBundleName(resId);
			}

			return ab;
		}

		private uint GetCameraResId(uint charaUid)
		{
			if (charaUid == 0u)
			{
				return 0u;
			}

			return DBaccessor.DB.Instance.CharacterInfo.result_cameraOC_win(charaUid);
		}

		private uint GetCharacterUid(Team leaderTeam)
		{
			if (!_isWin)
			{
				return 0u;
			}

			// Example: with the override at 0 and a leader whose CharacterType is 3, the result is
			// 3 if characterList holds a character with info.uid 3, and 1 otherwise.
			if (_overrideCharacterUid == 0)
			{
				if (leaderTeam != null && leaderTeam.Leader != null && PlayerStatus.current.characterList.Find(c => c.info.uid == leaderTeam.Leader.CharacterType) != null)
				{
					return leaderTeam.Leader.CharacterType;
				}

				return 1u;
			}

			return _overrideCharacterUid;
		}

		public bool IsInitialized()
		{
			// True only once the director object exists and reports that it is initialized itself.
			return _3dDirectorObject != null && _3dDirectorObject.IsInisialized;
		}

		public void DirectionStart()
		{
			StartCoroutine(Direction());
		}

		private IEnumerator Direction()
		{
			Set3DWinDirectionInitialState();
			yield return StartCoroutine(ShowTelop());

			if (_onComplete != null)
			{
				_onComplete();
			}
		}

		private void Set3DWinDirectionInitialState()
		{
			if (_3dDirectorObject != null)
			{
				_3dDirectorObject.RestartCameraAnimator(_isWin);
				if (_3dDirectorObject.Character != null)
				{
					// カメラ制御側でディレクション発動させるための、Trigger
					_3dDirectorObject.Character.SetResultTrigger();
				}
			}
		}

		private IEnumerator ShowTelop()
		{
			var telop = _isWin ? _winTelop : _loseTelop;
			telop.FadeIn(true);
			// The sound effect plays after the telop's fade-in delay has finished, not when the
			// fade-in starts.
			yield return new WaitUntil(() => telop.IsFinishedDelay);

			var seNum = DBaccessor.SOUNDSE.Defs.NONE;
			if (_isWin)
			{
				// A win picks one sound effect for PvP and another for other modes; a loss always
				// uses SE_1027.
				seNum = ResultData.current.IsPvp ? DBaccessor.SOUNDSE.Defs.SE_1026 : DBaccessor.SOUNDSE.Defs.SE_1031;
			}
			else
			{
				seNum = DBaccessor.SOUNDSE.Defs.SE_1027;
			}

			Sound.SoundManager.PlaySE(seNum);

			yield return new WaitUntil(() => telop.isPlaying.Value == false);

			// Only the win telop is faded out and hidden; the lose telop is left showing.
			if (_isWin)
			{
				_winTelop.FadeOut();
				yield return new WaitUntil(() => _winTelop.isPlaying.Value == false);
				_winTelop.gameObject.SetActive(false);
			}
		}
	}
}
