/*
 * Drives a home-screen mini character: it loads its sprite, loops a randomised idle animation, and
 * breaks into talks or reactions. Setup builds talk id lists from the pick-up and character
 * tables, then loads the default sprite. SetupFunction then starts RandomStart, which begins the
 * cycle StartRandomWait → WaitTalk → PlayTalk → StartRandomWait. FixedUpdate advances the shared
 * timers elapsedTime and waitStopTime, which the coroutines poll. OnCharaClick and updateStop act
 * on the running cycle only through these shared fields.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Tiger;
using AssetBundles;
using Message;
using DBaccessor;

namespace Tiger
{
	namespace OutGame
	{
		public class HomeSDChara : MonoBehaviour
		{
			#region show

			public UnityEngine.UI.Image sdCharaImage;
			public GameObject shadowObject;
			public GameObject tachOK;
			public GameObject talk3DOK;
			public GameObject talk3DNO;

			/// <summary>
			/// Tuning for the idle cycle: the delay before the first idle, the total idle span, the
			/// range for the number of idle repeats and the pause between repeat bursts, all in
			/// seconds or counts.
			/// </summary>
			[SerializeField, Tooltip("沽さく通待ち限界時ワウ")]
			public float startWaitWidth = 0.5f;
			[SerializeField, Tooltip("沽さく通待ち時ワウ")]
			public float basisWaitTime = 5.0f;
			[SerializeField, Tooltip("沽さく通待ち加劼狷陌")]
			public float addToWaitTimeWidth = 15.0f;
			[SerializeField, Tooltip("沽さく動のう数")]
			public int basisWaitActionNum = 1;
			[SerializeField, Tooltip("沽さく動のう数")]
			public int LimitWaitActionNum = 3;
			[SerializeField, Tooltip("沽さく止まる時ワウ")]
			public float basisWaitStopTime = 1.0f;
			[SerializeField, Tooltip("沽さく止まる時ワウ")]
			public float addToWaitStopTimeWidth = 2.0f;
			
			/// <summary>
			/// Target for elapsedTime; once reached, the idle loop ends and a talk starts, and
			/// during a balloon line it holds that line's duration.
			/// </summary>
			private float waitTime;
			/// <summary>
			/// Idle animation plays left before a pause; EmotionTalk also uses it as a cancel flag,
			/// where 0 stops the reaction early.
			/// </summary>
			private int waitActionNum;
			/// <summary>
			/// Pause countdown between idle bursts, decreased by FixedUpdate only while
			/// waitActionNum is 0 or below.
			/// </summary>
			private float waitStopTime;
			/// <summary>
			/// Counts up in FixedUpdate until it reaches waitTime; OnCharaClick sets it equal to
			/// waitTime to end the current wait at once.
			/// </summary>
			private float elapsedTime;

			private GameObject character;
			/// <summary>
			/// Filled from the "Character" child's components in component order and indexed by
			/// GetCompositeAnimator, so that order must match the AnimeType mapping.
			/// </summary>
			private CompositeAnimator[] compositeAnimatorList;
			private Button charaButton;

			private SDBalloonControl balloon;

			private List<uint> talkList = null;
			private List<uint> talk3DList = null;
			private List<uint> talkSeasonList = null;
			/// <summary>
			/// Sprite id last requested through PlayChange, used to skip reloading the same sprite.
			/// </summary>
			private uint sdCharaResId = 0;
			/// <summary>
			/// Animation last started by PlayAnime; Max marks that none is tracked.
			/// </summary>
			private AnimeType animeType = AnimeType.Max;
			private bool sdCharaChange = false;
			private bool endAction = false;
			private bool canTouch = false;
			private uint defoultResId;
			protected bool talkSeason = false;
			/// <summary>
			/// Pending setup subscription; IsSetupEnd reports done once this is null.
			/// </summary>
			IDisposable loadFunc = null;
			
			public bool isTalk { get; protected set; } = false;
			public HomeSDCharaControl sdCharaControl { get; set; } = null;
			public bool hasChara { get; protected set; } = false;
			public uint charaId { get; protected set; } = 0;
			/// <summary>
			/// Pauses the timers and idle countdown and is passed on to the active balloon;
			/// PlayTalk waits for it to clear before restarting the cycle.
			/// </summary>
			public bool updateStop
			{
				get { return _updateStop; }
				set
				{
					_updateStop = value;
					if (balloon != null)
					{
						balloon.updateStop = value;
					}
				}
			}
			private bool _updateStop = false;
			#endregion

			#region Setup

			/// <summary>
			/// A pick-up id of 0 is ignored; otherwise the character id comes from the pick-up
			/// table and the pick-up's own talks are preferred.
			/// </summary>
			public void SetPickUp(int setPickUpId)
			{
				if (setPickUpId == 0) { return; }
				charaId = DB.Instance.SDCharacterPickUpInfo.get_character(setPickUpId);
				Setup(setPickUpId);
			}

			public void SetCharaId(uint setCharaId)
			{
				if (setCharaId == 0) { return; }
				charaId = setCharaId;
				Setup();
			}

			/// <summary>
			/// Hides the object and the 3D-talk markers while the lists and sprite are rebuilt, so
			/// a half-set character is never shown.
			/// </summary>
			private void Setup(int setPickUpId = 0)
			{
				this.gameObject.SetActive(false);
				StopAllAnime();
				if(talk3DOK != null)
				{
					talk3DOK.SetActive(false);
				}
				if(talk3DNO != null)
				{
					talk3DNO.SetActive(false);
				}
				defoultResId = DB.Instance.CharacterInfo.get_default_home_sd_image(charaId);
				SetTalkSDList(setPickUpId);
				SetTalk3DList(setPickUpId);
				SetTalk3DSeasonList(setPickUpId);

				// Drops a setup still in flight so only the newest one can clear loadFunc.
				if (loadFunc != null)
				{
					loadFunc.Dispose();
					loadFunc = null;
				}
				// If the subscription has already completed by the time Subscribe returns,
				// setupDone is already true and loadFunc stays null; otherwise loadFunc holds the
				// subscription until its callback clears it.
				bool setupDone = false;
				IDisposable subscription = Observable
					.FromCoroutine(_ => SetupFunction())
					.Subscribe(_ =>
					{
						setupDone = true;
						loadFunc = null;
					})
					.AddTo(this);
				if (!setupDone)
				{
					loadFunc = subscription;
				}
			}

			/// <summary>
			/// Waits for the default sprite before activating the object, since StartCoroutine
			/// cannot start on an inactive GameObject.
			/// </summary>
			private IEnumerator SetupFunction()
			{
				CheckHasChara();
				bool loadEnd = false;
				Observable.FromCoroutine(_ => LoadSetSdCharaImage(defoultResId)).Subscribe(_ =>
				{
					loadEnd = true;
				}).AddTo(this);
				while (!loadEnd)
				{
					yield return null;
				}

				this.gameObject.SetActive(true);
				StartCoroutine(RandomStart());
			}

			public bool IsSetupEnd()
			{
				return loadFunc == null;
			}

			/// <summary>
			/// Up to 3 pick-up talks are used; only if none is non-zero does it fall back to up to
			/// 8 of the character's own talks. Zero ids are skipped.
			/// </summary>
			private void SetTalkSDList(int setPickUpId)
			{
				if (talkList == null)
				{
					talkList = new List<uint>();
				}
				talkList.Clear();
				if (setPickUpId != 0)
				{
					for (int i=0; i<3;++i)
					{
						uint programId = DB.Instance.SDCharacterPickUpInfo.get_home_talk(setPickUpId, i);
						if (programId != 0)
						{
							talkList.Add(programId);
						}
					}
				}
				if (talkList.Count == 0)
				{
					for (int j = 0; j < 8; ++j)
					{
						uint id = DB.Instance.CharacterInfo.get_home_talk(charaId, j);
						if (id != 0)
						{
							talkList.Add(id);
						}
					}
				}
			}
			/// <summary>
			/// Unlike the other lists, the character's 3D talks are always appended after any
			/// pick-up entries, so a pick-up can give up to 6 ids.
			/// </summary>
			private void SetTalk3DList(int setPickUpId)
			{
				if (talk3DList == null)
				{
					talk3DList = new List<uint>();
				}
				talk3DList.Clear();
				if (setPickUpId != 0)
				{
					for (int i = 0; i < 3; ++i)
					{
						uint programId = DB.Instance.SDCharacterPickUpInfo.get_home_3d_talk(setPickUpId, i);
						if (programId != 0)
						{
							talk3DList.Add(programId);
						}
					}
				}
				for(int j = 0; j < 3; ++j)
				{
					uint id = DB.Instance.CharacterInfo.get_home_3d_talk(charaId, j);
					if (id != 0)
					{
						talk3DList.Add(id);
					}
				}
			}
			/// <summary>
			/// Same fallback rule as SetTalkSDList, with 3 slots on each side.
			/// </summary>
			private void SetTalk3DSeasonList(int setPickUpId)
			{
				if (talkSeasonList == null)
				{
					talkSeasonList = new List<uint>();
				}
				talkSeasonList.Clear();
				if (setPickUpId != 0)
				{
					for (int i = 0; i < 3; ++i)
					{
						uint programId = DB.Instance.SDCharacterPickUpInfo.get_home_season_3d_talk(setPickUpId, i);
						if (programId != 0)
						{
							talkSeasonList.Add(programId);
						}
					}
				}
				if (talkSeasonList.Count == 0)
				{
					for (int j = 0; j < 3; ++j)
					{
						uint id = DB.Instance.CharacterInfo.get_home_season_3d_talk(charaId, j);
						if (id != 0)
						{
							talkSeasonList.Add(id);
						}
					}
				}
			}

			/// <summary>
			/// Leaves hasChara unchanged if the player's list is not loaded; otherwise true when
			/// any owned character has this id.
			/// </summary>
			private void CheckHasChara()
			{
				if(PlayerStatus.current.characterList == null) { return; }
				hasChara = PlayerStatus.current.characterList.Any(a => a.data.character_id == this.charaId);
			}

			/// <summary>
			/// Caches the animators and button and hides the image and shadow until
			/// LoadSetSdCharaImage gives a sprite.
			/// </summary>
			private void Start()
			{
				character = transform.Find("Character").gameObject;
				if (character != null)
				{
					compositeAnimatorList = character.GetComponents<CompositeAnimator>();
				}
				charaButton = this.gameObject.GetComponent<Button>();
				if (charaButton != null)
				{
					charaButton.onClick.AddListener(OnCharaClick);
				}
				if(sdCharaImage != null)
				{
					sdCharaImage.enabled = false;
				}
				if(shadowObject != null)
				{
					shadowObject.SetActive(false);
				}
			}
			/// <summary>
			/// Loads the default sprite again, then picks the first idle repeat count and starts
			/// the cycle.
			/// </summary>
			private IEnumerator RandomStart()
			{
                if (charaId == 0) { yield break; }
                uint resId = DB.Instance.CharacterInfo.get_default_home_sd_image(charaId);
				yield return StartCoroutine(LoadSetSdCharaImage(resId));
				if (sdCharaImage != null){sdCharaImage.enabled = true;}
				SetRandomWaitActionNum();
				StartRandomWait();
			}
			
			/// <summary>
			/// Both timers freeze when no character is set or updates are paused.
			/// </summary>
			void FixedUpdate()
            {
				if ((charaId == 0) || _updateStop) { return; }

				if (waitActionNum <= 0)
				{
					if (waitStopTime > 0)
					{
						waitStopTime -= Time.deltaTime;
					}
				}

				if (elapsedTime < waitTime)
				{
					elapsedTime += Time.deltaTime;
				}
			}

			/// <summary>
			/// Each cycle picks a new talk delay, e.g. 5 + Range(0, 15) gives 5 to 20 seconds. It
			/// also refreshes the touch marker when the player owns the character.
			/// </summary>
			private void StartRandomWait()
			{
				waitTime = basisWaitTime + UnityEngine.Random.Range(0, addToWaitTimeWidth);
				elapsedTime = 0;
				if (!canTouch && sdCharaControl != null && hasChara)
				{
					canTouch = sdCharaControl.CanTouchDisplay(charaId);
				}
				if (canTouch && tachOK != null)
				{
					tachOK.SetActive(true);
				}
				StopAllAnime();
				StartCoroutine(WaitTalk());

			}
			/// <summary>
			/// Swaps back to the default sprite and waits for the swap, then waits a random 0 to
			/// startWaitWidth seconds so several characters do not start in step.
			/// </summary>
			private IEnumerator WaitTalk()
			{
				StartCoroutine(PlayChange(defoultResId));
				while (sdCharaChange)
				{
					yield return null;
				}

				yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, startWaitWidth));

				StopAnime(animeType);
				PlayAnime(AnimeType.Wait);
				// Alternates between playing idle repeats and pausing between them until either
				// update method reports that waitTime has passed.
				while(waitActionNum > 0 ? !WaitActionUpdate() : !WaitStopUpdate())
				{
					yield return null;
				}
				StartCoroutine(PlayTalk());
			}
			/// <summary>
			/// Acts only when the idle clip reaches its end (seek 1). It then ends the wait if time
			/// is up, or counts down a repeat. With 0 repeats left it stops the clip and sets a
			/// pause of 1 + Range(0, 2) seconds, with the defaults. While paused, the clip replays
			/// without counting.
			/// </summary>
			private bool WaitActionUpdate()
			{
				if (1.0f <= GetSeekAnime(AnimeType.Wait))
				{
					if (elapsedTime > waitTime)
					{
						return true;
					}
					if (!_updateStop)
					{
						waitActionNum--;
						if (waitActionNum <= 0)
						{
							StopAnime(AnimeType.Wait);
							waitStopTime = basisWaitStopTime + UnityEngine.Random.Range(0, addToWaitStopTimeWidth);
							return false;
						}
					}
					PlayAnime(AnimeType.Wait);
				}
				return false;
			}
			/// <summary>
			/// Ends the wait once time is up. When the pause runs out, it replays idle and draws a
			/// new repeat count, which sends WaitTalk back to WaitActionUpdate.
			/// </summary>
			private bool WaitStopUpdate()
			{
				if (elapsedTime >= waitTime)
				{
					StopAnime(AnimeType.Wait);
					return true;
				}
				if (waitStopTime <= 0)
				{
					PlayAnime(AnimeType.Wait);
					SetRandomWaitActionNum();
				}
				return false;
			}
			private void SetRandomWaitActionNum()
			{
				// The integer Range excludes its upper bound, hence the +1: with 1 and 3 the
				// result is 1, 2 or 3.
				waitActionNum = UnityEngine.Random.Range(basisWaitActionNum, 1 + LimitWaitActionNum);
			}

			
			/// <summary>
			/// isTalk blocks OnCharaClick for the whole talk. If paused, no talk plays; the
			/// animations are reset after the pause ends.
			/// </summary>
			private IEnumerator PlayTalk()
			{
				isTalk = true;
				StopAnime(AnimeType.Wait);
				if (hasChara && tachOK != null)
				{
					tachOK.SetActive(false);
				}

				if (_updateStop)
				{
					while (_updateStop)
					{
						yield return null;
					}
					ResetAllAnime();
				}
				else
				{
					// Picks evenly among a balloon talk, a laugh reaction with a jump, and a
					// bitter-smile reaction with no extra motion.
					int randam = UnityEngine.Random.Range(0, 3);
					switch (randam)
					{
						case 0:
							yield return StartCoroutine(BalloonTalk());
							break;
						case 1:
							yield return StartCoroutine(EmotionTalk(GetSDLaughImage(), AnimeType.Jump, talk3DOK));
							break;
						case 2:
							yield return StartCoroutine(EmotionTalk(GetSDBitterSmileImage(), AnimeType.Wait, talk3DNO));
							break;
					}
				}
				isTalk = false;
				StartRandomWait();
			}

			/// <summary>
			/// Plays a chain of lines, starting at a random id and following get_next until 0. Each
			/// line loads the text group if needed, shows a balloon, swaps the sprite and plays the
			/// line's motion for the line's duration.
			/// </summary>
			private IEnumerator BalloonTalk()
			{
				uint playId = GetRandomTalkId();
				while (playId != 0)
				{
					if (!MessageManager.Instance.IsReadyGroup(MESSAGEGROUP.Defs.TalkText))
					{
						yield return MessageManager.Instance.LoadGroup(MESSAGEGROUP.Defs.TalkText);
					}
					PutOutTalk(playId);
					uint changeResId = DB.Instance.TalkHomeInfo.get_sdImageResId(playId);
					yield return StartCoroutine(PlayChange(changeResId));
					
					var type = GetAnimeType(playId);
					PlayAnime(type);
					while (elapsedTime < waitTime)
					{
						yield return null;
					}
					StopAnime(type);
					GoNextId(ref playId);
				}
			}
			/// <summary>
			/// Skips the reaction when its marker object is missing. A sprite id of 0 keeps the
			/// current sprite.
			/// </summary>
			private IEnumerator EmotionTalk(uint changeResId, AnimeType anime, GameObject emotion)
			{
				if(emotion == null) { yield break; }

				// Set to 1 so the wait below runs; OnCharaClick setting it to 0 ends the reaction
				// before the marker's animation finishes.
				waitActionNum = 1;
				if(changeResId != 0)
                {
					yield return StartCoroutine(PlayChange(changeResId));
				}
				StopAllAnime();
				if(anime != AnimeType.Wait)
				{
					PlayAnime(anime);
				}
				emotion.SetActive(true);
				CompositeAnimator animOK = emotion.gameObject.GetComponent<CompositeAnimator>();
				animOK.Replay();
				// Ends on the cancel flag or when the marker's animation stops, then hides the
				// marker and returns to idle.
				while (waitActionNum != 0 && animOK != null && animOK.IsPlaying())
				{
					yield return null;
				}
				waitActionNum = 0;
				emotion.SetActive(false);
				ResetAllAnime();
			}
			/// <summary>
			/// sdCharaChange stays true during the load so WaitTalk can wait for the swap.
			/// </summary>
			private IEnumerator PlayChange(uint changeResId)
			{
				sdCharaChange = true;
				if (sdCharaResId != changeResId)
				{
					sdCharaResId = changeResId;
					yield return StartCoroutine(LoadSetSdCharaImage(changeResId));
				}
				sdCharaChange = false;
			}
			/// <summary>
			/// Plays an animation and waits until it stops; returns at once if there is no animator
			/// for the type.
			/// </summary>
			private IEnumerator ChangeAction(AnimeType type)
			{
				CompositeAnimator animeReturn = GetCompositeAnimator(type);
				if (animeReturn != null)
				{
					PlayAnime(type);
					while (animeReturn.IsPlaying())
					{
						yield return null;
					}
				}
			}
			/// <summary>
			/// Sets waitTime to the line's duration and restarts elapsedTime, so BalloonTalk's wait
			/// measures this line. Without a controller nothing is shown and the timers are
			/// unchanged.
			/// </summary>
			private void PutOutTalk(uint talkId)
			{
				if (sdCharaControl == null) { return; }
				waitTime = DB.Instance.TalkHomeInfo.get_time(talkId);
				elapsedTime = 0;
				balloon = sdCharaControl.Talk(this.gameObject, talkId, waitTime);
			}
			/// <summary>
			/// Ends the chain with 0 when there is no set-up controller; otherwise follows the talk
			/// table's next id.
			/// </summary>
			private void GoNextId(ref uint talkId)
			{
				if (sdCharaControl == null || !sdCharaControl.setup || talkId == 0)
				{
					talkId = 0;
				}
				else
				{
					talkId = DB.Instance.TalkHomeInfo.get_next(talkId);
				}
			}
			/// <summary>
			/// Ignored while paused, talking, dragging, before the database is ready, or when the
			/// game is blocked. A touch on an owned, touchable character may start a 3D talk and
			/// uses up the touch until the next cycle.
			/// </summary>
			private void OnCharaClick()
			{
				if (_updateStop || isTalk
					|| sdCharaControl == null || sdCharaControl.touchMoveFlag
					|| !DB.IsReady || GameControl.IsBlocked(null)) { return; }
				StopAllAnime();
				if (hasChara && canTouch)
				{
					if (IsTalk3D())
					{
						sdCharaControl.Talk3D(charaId, GetRandomTalk3DId(), sdCharaControl.GetPlaceId());
						PlayAnime(AnimeType.Jump);
					}
					canTouch = false;
					if (tachOK != null)
					{
						tachOK.SetActive(false);
					}
				}
				// Forces the running wait or reaction to end: with repeats and pause at 0,
				// WaitStopUpdate sees elapsedTime at waitTime and returns true.
				elapsedTime = waitTime;
				waitStopTime = 0;
				waitActionNum = 0;
			}
			#endregion

			#region Anime
			/// <summary>
			/// Values below SystemMax index the animator list directly; Jump and later are remapped
			/// after the system entries by GetCompositeAnimator.
			/// </summary>
			private enum AnimeType : int
			{
				Wait = 0,
				Change,
				Return,
				SystemMax = 3,
				Jump = 2000000,
				Shake,
				Max,
			};
			private void PlayAnime(AnimeType type)
			{
				CompositeAnimator _anim = GetCompositeAnimator(type);
				if (_anim != null)
				{
					_anim.Seek = 0.0f;
					_anim.Replay();
					animeType = type;
				}
			}

			private void StopAnime(AnimeType type)
			{
				// Stopping leaves the clip at its end and disabled, so a later GetSeekAnime reads
				// 1.
				if (type == AnimeType.Max) { return; }
				CompositeAnimator _anim = GetCompositeAnimator(type);
				if (_anim != null)
				{
					_anim.Stop();
					_anim.Seek = 1.0f;
					_anim.enabled = false;
					animeType = AnimeType.Max;
				}
			}
			private void ResetAllAnime()
			{
				StopAllAnime();
				PlayAnime(AnimeType.Wait);
			}
			/// <summary>
			/// Resets every animator the same way StopAnime does, including ones that are not
			/// playing.
			/// </summary>
			private void StopAllAnime()
			{
				if (compositeAnimatorList != null)
				{
					for (int i = 0; i < compositeAnimatorList.Length; i++)
					{
						CompositeAnimator _anim = compositeAnimatorList[i];
						if (_anim != null)
						{
							_anim.Stop();
							_anim.Seek = 1.0f;
							_anim.enabled = false;
							animeType = AnimeType.Max;
						}
					}
				}
			}

			private void SeekAnime(AnimeType type, float seekTime)
			{
				CompositeAnimator _anime = GetCompositeAnimator(type);
				if (null != _anime)
				{
					_anime.Seek = seekTime;
				}
			}

			private float GetSeekAnime(AnimeType type)
			{
				CompositeAnimator _anime = GetCompositeAnimator(type);
				if (null != _anime)
				{
					return _anime.Seek;
				}
				return 0;
			}

			//狄致亥鑑のう取燮得趣Ε何色沽や。
			private CompositeAnimator GetCompositeAnimator(AnimeType type)
			{
				// Jump maps to 2000000 − 2000000 + 3 = 3 and Shake to 4. Values within the list
				// length are returned; anything past its end gives null.
				int typeInt = (int)type;
				if ((int)type > (int)AnimeType.SystemMax)
				{
					typeInt = (int)type - (int)AnimeType.Jump + (int)AnimeType.SystemMax;
				}
				if (compositeAnimatorList.Length > typeInt)
				{
					return compositeAnimatorList[typeInt];
				}
				return null;
			}
			#endregion

			#region Talk
			/// <summary>
			/// Motion ids from the talk table are cast straight to AnimeType; id 0 means idle.
			/// </summary>
			private AnimeType GetAnimeType(uint talkId)
			{
				if (talkId == 0) { return AnimeType.Wait; }
				return (AnimeType)(int)DB.Instance.TalkHomeInfo.get_sdMotion(talkId);
			}

			private uint GetRandomTalkId()
			{
				if(talkList == null || talkList.Count == 0) { return 0; }
				int randam = UnityEngine.Random.Range(0, talkList.Count);
				return talkList[randam];
			}
			private uint GetRandomTalk3DId()
			{
				if (talk3DList == null || talk3DList.Count == 0) { return 0; }
				int randam = UnityEngine.Random.Range(0, talk3DList.Count);
				return talk3DList[randam];
			}
			#endregion

			#region sprite
			/// <summary>
			/// Does nothing for id 0, a missing image, or a failed load or asset. On success it
			/// shows the image and its shadow.
			/// </summary>
			private IEnumerator LoadSetSdCharaImage(uint resId)
			{
				if(resId == 0 || sdCharaImage == null) { yield break; }
				LoadAssetOperation ab = AssetBundleManager.LoadAssetAsync(resId, typeof(Sprite));
				if (ab == null) { yield break; }
				yield return new WaitUntil(ab.IsDone);
				Sprite sprite = ab.GetAsset<Sprite>();
				if (sprite == null) { yield break; }
				sdCharaImage.sprite = sprite;
				sdCharaImage.enabled = true;
				if (shadowObject != null)
				{
					shadowObject.SetActive(true);
				}
			}
			#endregion
			
			#region 3DTalk
			/// <summary>
			/// The chance comes from a shared config value: for example 0.3 is met by about 30% of
			/// draws from 0 to 1.
			/// </summary>
			private bool IsTalk3D()
			{
				if (sdCharaControl == null || !HomeSDCharaControl.Can3DTalk(charaId, -1)) { return false; }

				float random = DB.Instance.CommonKeyValue.get_value_f(19004);
				return random >= UnityEngine.Random.Range(0f, 1f);
			}
			#endregion

			#region Variation3DTalk
			/// <summary>
			/// Falls back to the default sprite when no laugh sprite is set; returns 0 with no
			/// character, which leaves the sprite unchanged.
			/// </summary>
			private uint GetSDLaughImage()
			{
				if (charaId == 0) { return 0; }
				uint resId = DB.Instance.CharacterInfo.get_home_sd_laugh_image(charaId);
				if (resId == 0)
				{
					resId = DB.Instance.CharacterInfo.get_default_home_sd_image(charaId);
				}
				return resId;
			}

			private uint GetSDBitterSmileImage()
			{
				if (charaId == 0) { return 0; }
				uint resId = DB.Instance.CharacterInfo.get_home_sd_bitter_smile_image(charaId);
				if (resId == 0)
				{
					resId = DB.Instance.CharacterInfo.get_default_home_sd_image(charaId);
				}
				return resId;
			}
			#endregion
		}
	}
}
