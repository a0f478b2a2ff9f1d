/*
 * Debug scene that loads the database, spawns a chosen tank prefab wrapped in a TankView, and lets
 * UI buttons step through and play tank animations, animator modes and models. Start waits for
 * asset bundles and the database, then subscribes to three reactive properties. ReactiveProperty
 * pushes its current value on subscription, so teamId's subscription runs Startup immediately;
 * that fills the animation list before Start reads it. Startup rebuilds event args, tank instance
 * and view, then reapplies action category and crew. Crew loading is asynchronous: MightApplyCrew
 * creates a BattleCharacter, and Update mounts it once it reports loaded.
 */
using DBaccessor;
using System;
using System.Collections;
using System.Collections.Generic;
using Tiger.InGame.DataAccessor;
using Tiger.OutGame;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Tiger.InGame.Debug
{
    public class TestTankAnimationView : MonoBehaviour
    {
        /// <summary>
        /// to enable to use uGUI in UnityEngine.Dropdown.
        /// 
        /// default struct can't use UnityEvent because serializable but not subclass is required.
        /// @ref https://docs.unity3d.com/ScriptReference/Events.UnityEvent_1.html
        /// </summary>
        [Serializable]
        public class TeamIDReactiveProperty : ReactiveProperty<TeamID>
        {
            public TeamIDReactiveProperty() { }
            public TeamIDReactiveProperty(TeamID initialValue) : base(initialValue) { }
        }

        /// <summary>
        /// to enable to use uGUI in UnityEngine.Dropdown.
        /// 
        /// default struct can't use UnityEvent because serializable but not subclass is required.
        /// @ref https://docs.unity3d.com/ScriptReference/Events.UnityEvent_1.html
        /// </summary>
        [Serializable]
        public class ActionCategoryReactiveProperty : ReactiveProperty<ActionCategory> { public ActionCategoryReactiveProperty() { } public ActionCategoryReactiveProperty(ActionCategory initialValue) : base(initialValue) { } }

        /// <summary>
        /// Values start at 10; MightApplyActionCategory subtracts Default, so Default through All
        /// map to 0 through 8, for example Penetrate 13 becomes 3.
        /// </summary>
        [Serializable]
        public enum ActionCategory : uint
        {
            Default = 10,
            Active = 11,
            Extra = 12,
            Penetrate = 13,
            Sleep = 14,
            Confusion = 15,
            Front = 16,
            Back = 17,
            All = 18,
        }

        /// <summary>
        /// Any change, including the initial value pushed on subscription, runs Startup and
        /// rebuilds tank and view.
        /// </summary>
        [SerializeField]
        public TeamIDReactiveProperty teamId = new TeamIDReactiveProperty(TeamID.Own);

        [SerializeField]
        public ActionCategoryReactiveProperty actionCategory = new ActionCategoryReactiveProperty(ActionCategory.Default);

        /// <summary>
        /// When CharacterInfo has no record for this uid, MightApplyCrew creates no crew.
        /// </summary>
        [SerializeField]
        private UintReactiveProperty crewCharacterUid = new UintReactiveProperty(0);

        [Serializable]
        private struct TankData
        {
            public UnityEngine.GameObject tankPrefab;                                    //!< タンクプレハブ
            public uint tankInfoUid;                                                    //!< タンク固有ID
        };

        struct AnimationInfo
        {
            public TankAnimationID id;
        }

        /// <summary>
        /// 選択可能なタンク
        /// </summary>
        [SerializeField]
        private TestTankAnimationView.TankData[] selectableTanks;

        /// <summary>
        /// タンク
        /// </summary>
        private GameObject tank = null;

        /// <summary>
        /// レアリティ
        /// </summary>
        [SerializeField, Range(0, 5)]
        public int rarity = 0;

        [SerializeField]
        private Text executeNameText;

        [SerializeField]
        private Text tankNameText;

        [SerializeField]
        private Text modeNameText;

        private TankView[] teamSideViews = new TankView[2] { null, null };

        private TankView view = null;

        private int selectTankIndex = 0;

        /// <summary>
        /// Position in executableAnimations, wrapped by OnPrev and OnNext.
        /// </summary>
        private int selectIndex = 0;

        /// <summary>
        /// Capacity matches the count StartupAnimations adds.
        /// </summary>
        private List<AnimationInfo> executableAnimations = new List<AnimationInfo>(TankAnimatorExtensions.AnimationNum);

        private Tiger.InGame.TankEventArgs eventArgs = null;

        private TankAnimatorExtensions.AnimatorMode selectMode = TankAnimatorExtensions.AnimatorMode.Stop;

        private GameObject crewObject = null;

        private BattleCharacter crew = null;

        private IMountableCharacter wrappedCrew = null;

        private IEnumerator Start()
        {
            yield return StartCoroutine(Tiger.OutGame.GameControl.current.LoadAssetBundleManager());
            yield return new WaitUntil(() => DB.IsReady);
            yield return DB.Instance.Load(2);
            // Waits one frame at a time until the database reports ready after Load.
            while (!DB.IsReady)
            {
                yield return null;
            }

            // Must follow the database wait, because subscribing runs Startup, which reads
            // DB.Instance tables.
            SetSubscribe();

            {
                // Works only because the teamId subscription above has already filled
                // executableAnimations; selectIndex is 0 here.
                var animation = this.executableAnimations[this.selectIndex];
                MightApplyName(animation.id.ToString());
            }
            MightApplyTankName(this.selectableTanks[this.selectTankIndex].tankPrefab.gameObject.name);
            MightApplyModeName(this.selectMode);
        }

        private void Update()
        {
            // Acts only when a crew is pending, has finished loading and a view exists; clearing
            // crew afterwards makes each crew mount once.
            if (null == crew || !crew.IsLoadEnd() || view == null)
            {
                return;
            }
            wrappedCrew = new MountCharacter(crew);
            view.MountCrew(wrappedCrew);
            crew = null;
        }

        public void OnPrevAnimationMode()
        {
            var modCount = System.Enum.GetNames(typeof(TankAnimatorExtensions.AnimatorMode)).Length;
            // Wraps forward: with N mode names, the last mode plus one becomes 0; the cast treats
            // the enum as values 0 to N − 1.
            selectMode = (TankAnimatorExtensions.AnimatorMode)(((int)selectMode + 1) % modCount);
            MightApplyModeName(selectMode);
        }

        public void OnNextAnimationMode()
        {
            var modCount = System.Enum.GetNames(typeof(TankAnimatorExtensions.AnimatorMode)).Length;
            // Adding modCount keeps the value non-negative, so mode 0 wraps to N − 1.
            selectMode = (TankAnimatorExtensions.AnimatorMode)(((int)selectMode - 1 + modCount) % modCount);
            MightApplyModeName(selectMode);
        }

        public void OnSwitchAnimationMode()
        {
            if (null == view)
            {
                return;
            }
            // Only here does the selected mode reach the animator; stepping modes changes just the
            // label.
            view.SetAnimatorParameter(TankAnimatorExtensions.GetTankAnimationParameter(selectMode));
        }

        public void OnPrev()
        {
            if (!HasAnimation())
            {
                return;
            }
            // Adding Count keeps the result non-negative: at index 0 with 5 entries, (0 − 1 + 5) %
            // 5 = 4.
            this.selectIndex = (this.selectIndex - 1 + this.executableAnimations.Count) % this.executableAnimations.Count;
            var animation = this.executableAnimations[this.selectIndex];
            MightApplyName(animation.id.ToString());
        }

        public void OnNext()
        {
            if (!HasAnimation())
            {
                return;
            }
            this.selectIndex = (this.selectIndex + 1) % this.executableAnimations.Count;
            var animation = this.executableAnimations[this.selectIndex];
            MightApplyName(animation.id.ToString());
        }

        public void OnExecute()
        {
            if (!HasAnimation())
            {
                return;
            }
            view.PlayAnimation(executableAnimations[this.selectIndex].id, rarity, 0f);
        }

        /// <summary>
        /// The HasAnimation guard blocks model switching until Startup has run once; these methods
        /// change only the selection and label, and OnExecuteModel rebuilds the tank.
        /// </summary>
        public void OnPrevModel()
        {
            if (!HasAnimation())
            {
                return;
            }
            this.selectTankIndex = (this.selectTankIndex - 1 + this.selectableTanks.Length) % this.selectableTanks.Length;
            MightApplyTankName(this.selectableTanks[this.selectTankIndex].tankPrefab.gameObject.name);
        }

        public void OnNextModel()
        {
            if (!HasAnimation())
            {
                return;
            }
            this.selectTankIndex = (this.selectTankIndex + 1) % this.selectableTanks.Length;
            MightApplyTankName(this.selectableTanks[this.selectTankIndex].tankPrefab.gameObject.name);
        }

        public void OnExecuteModel()
        {
            if (!HasAnimation())
            {
                return;
            }
            Startup();
        }

        private void SetSubscribe()
        {
            // AddTo(this) disposes each subscription along with this component.
            teamId.Subscribe(_ => { Startup(); }).AddTo(this);
            actionCategory.Subscribe(x => { MightApplyActionCategory(x); }).AddTo(this);
            crewCharacterUid.Subscribe(_ => { MightApplyCrew(); }).AddTo(this);
        }

        private void Startup()
        {
            StartupRequirement();
            // StartupRequirement's result is not used, so the animation list is filled even when
            // no tank was built.
            StartupAnimations();
        }

        private bool StartupRequirement()
        {
            // イベント引数生成
            {
                // Built first because MightApplyActionCategory, run later in this method, writes
                // into eventArgs.
                var desc = new TankEventArgs.Desc();
                desc.stageCategoryAccessor = new InGame.DataAccessor.TankEventStageCategory(DB.Instance.BattleWaveParam);
                desc.actionCategoryAccessor = new InGame.DataAccessor.TankEventActionCategory(DB.Instance.BattleActionParam);
                eventArgs = new TankEventArgs(desc);
            }

            // タンク
            {
                // The previous tank is destroyed before a new prefab instance replaces it.
                if (null != this.tank)
                {
                    var destroyTarget = this.tank;
                    Destroy(destroyTarget);
                    this.tank = null;
                }
                this.tank = GameObject.Instantiate(this.selectableTanks[this.selectTankIndex].tankPrefab);
                if (null == this.tank)
                {
                    return false;
                }

                // Adds the receiver only when the prefab lacks one.
                if (null == this.tank.GetComponent<TankAnimationEventReceiver>())
                {
                    this.tank.AddComponent<TankAnimationEventReceiver>();
                }
            }

            // TankView
            {
                // The old view is disposed before the replacement is built.
                if (view != null)
                {
                    view.Dispose();
                    view = null;
                }

                // タンクUIDで決定
                var tankUid = this.selectableTanks[this.selectTankIndex].tankInfoUid;
                // タンクイベント生成機
                var tankEventBuilder = new InGame.TankEventBuilder(DB.Instance.TankEvent);
                // ロケーター格納コンテナ
                var locators = new InGame.TankLocatorList(this.teamId.Value, this.tank);
                // 特殊演出格納コンテナ
                var effect = new TankEffectController(this.teamId.Value, 20u);

                // The builder gets the same team, tank uid, args, locators and effect controller
                // that the view receives below.
                tankEventBuilder
                    .SetUser(this.teamId.Value, tankUid)
                    .SetEventArgList(this.eventArgs)
                    .SetLocators(locators)
                    .SetEffectController(effect)
                    ;

                this.view = new TankView(tankUid, tank, locators, effect, tankEventBuilder, (Tiger.InGame.UI.TankAttachUI)null);
            }

            // アクションカテゴリ
            {
                // eventArgs was just replaced, so the current category has to be written again.
                MightApplyActionCategory(actionCategory.Value);
            }

            // 搭乗
            {
                // Recreates the crew so Update mounts it on the new view.
                MightApplyCrew();
            }

            return null == this.view ? false : true;
        }

        private void StartupAnimations()
        {
            this.executableAnimations.Clear();
            // One entry per id from 0 to AnimationNum − 1, cast directly to TankAnimationID.
            for (int animationNumber = 0; animationNumber < TankAnimatorExtensions.AnimationNum; ++animationNumber)
            {
                AnimationInfo animation;
                animation.id = (TankAnimationID)animationNumber;
                this.executableAnimations.Add(animation);
            }
        }

        private bool HasAnimation()
        {
            return 0 < this.executableAnimations.Count ? true : false;
        }

        private void MightApplyName(string name)
        {
            if (null == this.executeNameText)
            {
                return;
            }
            this.executeNameText.text = name;
        }

        private void MightApplyTankName(string name)
        {
            if (null == this.tankNameText)
            {
                return;
            }
            this.tankNameText.text = name;
        }

        private void MightApplyModeName(TankAnimatorExtensions.AnimatorMode mode)
        {
            if (null == this.modeNameText)
            {
                return;
            }
            this.modeNameText.text = mode.ToString();
        }

        private void MightApplyActionCategory(ActionCategory category)
        {
            if (null == eventArgs)
            {
                return;
            }
            // Turns the enum into a zero-based index, for example Back 17 − 10 = 7.
            eventArgs.SetActionCategory((int)category - (int)ActionCategory.Default);
        }

        private void MightApplyCrew()
        {
            if (null != view)
            {
                view.UnmountCrew();
            }

            // Destroys the previous crew object before any new one is made, so at most one exists.
            if (null != crewObject)
            {
                Destroy(crewObject);
                crewObject = null;
            }

            // Returns with no crew when the uid has no CharacterInfo record.
            if (!DB.Instance.CharacterInfo.Exist(crewCharacterUid.Value))
            {
                return;
            }

            crewObject = new GameObject("crew");
            // Assigning crew here is what Update waits on; mounting happens after it reports
            // loaded.
            crew = crewObject.AddComponent<BattleCharacter>();
            var character = new Character(crewCharacterUid.Value);
            crew.SetCharacter(character);
        }
    }
}
