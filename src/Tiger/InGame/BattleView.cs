/*
 * Scene-side view hub for a battle. Serialized references supply the team cameras, fader, cut-in,
 * damage and drop players and fixed UI. The per-team map, skydome, camera controller, tank locator
 * and map effect slots are filled later by RegisterField from each FieldBuilder. Tank views are
 * kept in a dictionary keyed by Actor, added and removed as actors come and go, and the sortie
 * helpers reposition a joining tank on its team's locator. Every per-team getter except GetCamera
 * indexes its array by the TeamID's integer value without a check.
 */
using System.Collections.Generic;
using brivovio;
using Tiger.InGame.UI;
using UnityEngine;

namespace Tiger.InGame
{
	// バトルのImage
	public class BattleView : MonoBehaviour
	{
        // カメラ
        [SerializeField]
        private Camera[] teamCameras;
        public int CameraNum { get { return teamCameras.Length; } }

        public Camera OwnCamera { get { return teamCameras[(int)TeamID.Own]; } }
        public Camera RivalCamera { get { return teamCameras[(int)TeamID.Rival]; } }

        /// <summary>
        /// Entries are set only through RegisterField and stay null for a team whose field has not
        /// been registered.
        /// </summary>
        private CameraController[] cameras = new CameraController[TeamIDExtensions.TeamNum];

        public CameraController[] Cameras { get { return cameras; } }

        // マップとすり替え可能なもの
        private MapScroll[] maps = new MapScroll[TeamIDExtensions.TeamNum];
        private AssignLocator[] tankLocators = new AssignLocator[TeamIDExtensions.TeamNum];
        private MapEffectController[] mapEffector = new MapEffectController[TeamIDExtensions.TeamNum];
        private SkydomeRotation[] skydome = new SkydomeRotation[TeamIDExtensions.TeamNum];

        // 演出機構
        [SerializeField]
        private ScreenFader fader;

        // カットイン
        [SerializeField]
        private ComboCutInView cutin;
        public ComboCutInView CutIn {
            get { return cutin;}
        }
        // ダメージ
        [SerializeField]
        private DamagePlayer damage;

        // 倒した時のドロップ演出
        [SerializeField]
        private DropPlayer drop;

        public DropPlayer Drop {
            get { return drop; }
        }

        // 状態
        [SerializeField]
        private BattleFixUI fixUI;

        public BattleFixUI FixUI {
            get { return fixUI; }
        }

        // ウェーブ表示
        [SerializeField]
        private WaveUI wave;

        public WaveUI Wave {
            get { return wave; }
        }

        [SerializeField]
        private SplitController split;

        public SplitController Split
        {
            get { return split; }
        }


        // タンク
        private Dictionary<Actor, TankView> tanks =
            new Dictionary<Actor, TankView>();


		/// <summary>
		/// Calls Cleanup on each registered camera controller and then nulls the array, so
		/// RegisterField cannot store cameras after this has run.
		/// </summary>
		private void OnDestroy()
		{
			if (cameras != null) {
				for (int i = 0; i < cameras.Length; ++i) {
					if (cameras [i] != null) {
						cameras [i].Cleanup ();
					}
					cameras [i] = null;
				}
				cameras = null;
			}
		}

        public void Initialize()
        {
            drop.Initialize();
            wave.Initialize();
        }

        public Camera GetCamera(TeamID id)
        {
            // Only this getter maps TeamID.Nil to null; any other value indexes teamCameras
            // directly.
            return id == TeamID.Nil ? null : teamCameras[(int)id];
        }

        public void PlayReactionMessage(uint actionDefUid, ReactionType type, int amount, Actor target, bool isHit)
        {
            damage.Play(actionDefUid, type, amount, target, isHit);
        }

        public void PlayFadeOut(float transitionSecond, Color color = default(Color))
        {
            // default(Color) is all zero (transparent black), so an omitted color becomes black.
            // The color's alpha is then forced to 0 while Play receives 1f, the mirror of
            // PlayFadeIn, which sets alpha 1 and passes 0f.
            if (color == default(Color)) color = Color.black;
            color.a = 0f;
            fader.Play(1f, transitionSecond, color);
        }

        public void PlayFadeIn(float transitionSecond, Color color = default(Color))
        {
            if (color == default(Color)) color = Color.black;
            color.a = 1f;
            fader.Play(0f, transitionSecond, color);
        }

        public void FadeInWaveUI(uint nextWaveNum, uint maxWaveNum)
        {
            // IsFinishWaveUIAnimation polls this same WaveUI to learn when the animation started
            // here has ended.
            wave.PlayFadeInNumber(nextWaveNum, maxWaveNum, 1.2f);
        }

        public void FadeOutWaveUI()
        {
            wave.PlayFadeOut();
        }

        public bool IsFinishWaveUIAnimation()
        {
            return wave.IsFinishAnimation;
        }

        public void AddDropItem(List<DropInfo.DropItemType> itemList, Actor target)
        {
            // The drop animation plays at the target, and the same list is appended to the fixed
            // UI's drop list.
            drop.Play(itemList, target);
            fixUI.DropUI.AddDropItemList(itemList);
        }

        public bool IsFading()
        {
            return fader.IsRunning();
        }

        public float GetToAlpha()
        {
            return fader.GetToAlpha();
        }


        public MapScroll GetMap(TeamID id)
        {
            return maps[(int)id];
        }

        public SkydomeRotation GetSkydome(TeamID id)
        {
            return skydome[(int)id];
        }


        public AssignLocator GetTankLocator(TeamID id)
        {
            return tankLocators[(int)id];
        }
        public MapEffectController GetMapEffector(TeamID id)
        {
            return mapEffector[(int)id];
        }

        public void RegisterField(TeamID id, FieldBuilder builder)
        {
            int index = (int)id;
            maps[index] = builder.Artifacts.scroller;
            skydome[index] = builder.Artifacts.skydome;
            cameras[index] = builder.Artifacts.cameraController;
            tankLocators[index] = builder.Artifacts.tanksLocator;
            mapEffector[index] = builder.Artifacts.mapEffector;

            // Runs after the artifacts are stored, so the skydome now in this slot is told which
            // team it belongs to.
            skydome[index].SetTeamId(id);
        }

        public void AddTankView(Actor actor, TankView view)
        {
            // Dictionary.Add throws if the actor already has a view, so an actor must be removed
            // or cleared before it is added again.
            tanks.Add(actor, view);
        }

        public void RemoveTankView(Actor actor)
        {
            // The view is disposed before its entry is removed. The actor's sprite cache entry is
            // dropped whether or not a view existed.
            if (tanks.ContainsKey(actor))
            {
                tanks[actor].Dispose();
                tanks.Remove(actor);
            }

            FixUI.SkillInvoke.SpriteCache.Remove(actor);
        }

        public void ClearTankView()
        {
            // Disposes every view before clearing the dictionary, then empties the sprite cache so
            // no entry outlives its tank.
            foreach (var pair in tanks)
            {
                pair.Value.Dispose();
            }

            tanks.Clear();
            FixUI.SkillInvoke.SpriteCache.Clear();
        }

        public TankView GetTankView(Actor actor)
        {
            if (actor != null && tanks.ContainsKey(actor))
            {
                return tanks[actor];
            }
            return null;
        }

        /// <summary>
        /// Places the view at the locator slot given by the actor's teamIndex and tags its
        /// animation args with the wave. Returns null with no changes if the actor, its view or the
        /// team locator is missing.
        /// </summary>
        public TankView ResetTankOnFrameIn(Actor actor, uint waveParamUid)
        {
            if (null == actor)
            {
                return null;
            }

            TankView view = GetTankView(actor);
            if (null == view)
            {
                return null;
            }

            AssignLocator locator = GetTankLocator(actor.JoinTeam.teamId);
            if (null == locator)
            {
                return null;
            }

            view.SetTransformOnFrameIn(locator.Positions[actor.JoinTeam.teamIndex], actor.JoinTeam.teamId);
            actor.TankAnimationEventArgs.SetWave(waveParamUid);
            return view;
        }

        /// <summary>
        /// The leaving actor's view is taken off stage, but this method does not remove it from the
        /// dictionary. The incoming actor is placed via ResetTankOnFrameIn and its attached UI is
        /// rebound to it. Returns the incoming view, or null if there is none or it could not be
        /// placed.
        /// </summary>
        public TankView SwitchAndReadySortieTank(Actor leave, Actor pitchedIn, uint waveParamUid)
        {
            if (null != leave)
            {
                TankView view = GetTankView(leave);
                if (null != view)
                {
                    view.GetOffFromStage();
                }
            }

            if (null != pitchedIn)
            {
                TankView view = ResetTankOnFrameIn(pitchedIn, waveParamUid);
                if (null != view)
                {
                    if (null != view.attachUI)
                    {
                        view.attachUI.Initialize(pitchedIn);
                    }
                    return view;
                }
            }

            return null;
        }

    }
}
