/*
 * Represents one battle participant and holds its base and current parameters, status effects,
 * hate toward rivals, active-skill and extra-action gauges, and a charge state. Initialize pulls
 * every component from an IActorBuiler. Spawn then restores the core, resets skills and gauges,
 * and on respawns re-registers with BattleManager's ActionProcessor, while KnockOut removes the
 * actor and clears its effects and charge. The per-turn hooks WaveBegin, PreTurnBegin, TurnBegin
 * and TurnEnd run skill or effect logic only while HP is above zero. Gauge filling goes through a
 * swappable updater that stays disabled until ChargeStart.
 */
using brivovio;
using Tiger.InGame.DataAccessor;
using Tiger.InGame.Additional;
using Tiger.InGame.UI;
using Message;

namespace Tiger.InGame
{
    public class Actor
    {
        protected AdditionalActionData actionSettings;    // 増加行動設定
        protected PassiveSkillController passiveSkillController;
        protected ActiveSkillController activeSkillController; // アクティブスキル管理
        protected ActionGaugeController extraController; // ExtraAction管理
        protected BattleAttribute attribute;              // 属性
        protected int weight;                           // 重さ
        protected IBattleParameter baseSpec;              // 初期パラメータ
        protected IBattleParameter currentSpec;           // 現パラメータ
        protected BattleBot bot;                        // ボット
        protected bool isHpSecret;                      // HP非表示
        /// <summary>
        /// Used by TrySetAttackTarget to choose which actor this one attacks.
        /// </summary>
        protected TargetDecision targetDecider;         // 狙われわれる割合
        protected HateList hate;                        // HateList
        protected TeamIndex joinTeam = TeamIndex.Unjoin;// 所属している戦隊
        protected TeamIndex attackTarget = TeamIndex.Unjoin;  // 攻撃対象
        protected ITurnBegin onTurnBeginLogic;          // ターン開始時の処理
        /// <summary>
        /// Created once with the actor and re-bound to it in Initialize; it is emptied on knockout
        /// and on every spawn.
        /// </summary>
        protected BattleParameterEffectList statusEffects = new BattleParameterEffectList(); // State Effect 用のリスト
        protected TankEventArgs eventArg;               // Tankアニメーション用のイベントに引き渡す情報
        protected TankScreenOut screenOutBehaviour = new TankScreenOut(); // 画面外の挙動
        protected int seed;                             // 乱数の種
        /// <summary>
        /// Starts as the Nil updater so UpdateGauges and the Charge methods have an object before
        /// Initialize runs; OverwriteGaugeUpdater also falls back to it on null.
        /// </summary>
        protected IAdditionalGaugeUpdate gaugeUpdater = NilAdditionalGaugeUpdate.Instance; // 増加行動ゲージの更新方法

        /// <summary>
        /// Cleared by Initialize, KnockOut and Spawn; it is written and queried through
        /// SetActionCharge, MightStandbyDischarge and CanDischarge.
        /// </summary>
        protected ActionChargeStatus chargeStatus = new ActionChargeStatus();

        public delegate void ParameterBuffApplyEvent(int quantity, ref BattleParameter applyTo);

        public Actor()
        {
        }


        /// <summary>
        /// Builds and initializes an actor for the rival team from a rival table row, then assigns
        /// it a drop key published for this wave and tank number.
        /// </summary>
        public static Actor CreateInitializedRival(uint rivalTableIndex, uint waveId, int tankNumber)
        {
            BattleManager battleManager = BattleManager.Instance;

            Actor actor = new Actor();
            var dataSource = new ActorRivalTableDataSource(rivalTableIndex);
            var builder = new NpcActorBuilder( TeamID.Rival, tankNumber, dataSource, rivalTableIndex );
            actor.Initialize(builder);

            actor.DropKey = BattleData.current.PublishDropKey(waveId, tankNumber);
            return actor;
        }

        /// <summary>
        /// Reset to 0 by Initialize and incremented once per TurnEnd.
        /// </summary>
        public uint PassedTurnCount
        {
            get;
            private set;
        }
        public uint CommanderUid
        {
            get;
            protected set;
        }
        public uint CommanderCardUid
        {
            get;
            protected set;
        }
        public int CommanderRarity
        {
            get;
            protected set;
        }
        public BattleAttribute Attribute
        {
            get { return attribute; }
        }

        public int Weight
        {
            get { return weight; }
        }


        public IBattleParameter CurrentSpec
        {
            get { return currentSpec; }
        }

        /// <summary>
        /// HP at or below zero counts as knocked out; ApplyDamage clamps HP at zero, so after a hit
        /// this is true exactly when HP is 0.
        /// </summary>
        public bool IsKnockOut
        {
            get { return (0 >= currentSpec.Core.HP); }
        }
        public bool IsAlive
        {
            get { return !IsKnockOut; }
        }

        public TeamIndex JoinTeam
        {
            get { return joinTeam; }
            set { joinTeam = value; }
        }
        public TeamIndex AttackTarget
        {
            get { return attackTarget; }
        }

        public AdditionalActionData ActionSettings
        {
            get { return actionSettings; }
        }

        /// <summary>
        /// このアクタの追加行動実行が許可されているか？
        /// </summary>
        public bool EnablePerform { get; set; }

        public ActiveSkillController ActiveSkill
        {
            get { return activeSkillController; }
        }

        public ActionGaugeController Extra
        {
            get { return extraController; }
        }


        /// <summary>
        /// The extra controller is optional, and every extra-gauge method below checks this first,
        /// then does nothing or returns false or zero when it is null.
        /// </summary>
        public bool HasExtra
        {
            get { return (null != extraController); }
        }

        public int DropKey
        {
            get;
            private set;
        }

        public int SeedNum
        {
            get { return seed; }
        }


        /// <summary>
        /// Kept apart from currentSpec HP; Initialize and Spawn sync it to the current HP, and
        /// nothing else in this class writes it.
        /// </summary>
        public int CurrentHPForUI
        {
            get; set;
        }

        public bool IsHpSecret
        {
            get { return isHpSecret; }
        }

        public TankEventArgs TankAnimationEventArgs
        {
            get { return eventArg; }
        }

        /// <summary>
        /// <para>コンテキストを再初期化する</para>
        /// <para>現状は主にリトライの為に実装されている</para>
        /// </summary>
        /// <param name="builder"></param>
        public void Initialize(IActorBuiler builder)
        {
            EnablePerform    = true;
            PassedTurnCount = 0;

            SetAttackTarget(null);

            // Re-binds the existing effect list to this actor rather than creating a new list.
            statusEffects.Initialize(this);

            CommanderUid = builder.GetCommanderUid();
            CommanderCardUid = builder.GetCommanderCardUid();
            CommanderRarity = builder.GetCommanderRarity();
            attribute      = builder.GetAttribute();
            weight         = builder.GetWeight();

            // Two separate CreateParameter calls give base and current spec distinct objects;
            // damage and recovery change only currentSpec.
            baseSpec          = builder.CreateParameter();
            currentSpec       = builder.CreateParameter();
            actionSettings    = builder.CreateAdditionalData();
            isHpSecret        = builder.IsHideHp();

            ClearActionCharge();
            joinTeam = builder.GetTeam();

            passiveSkillController   = builder.CreatePassiveSkills(this);
            activeSkillController    = builder.CreateSkillController();
            extraController         = builder.CreateExtraController();
            onTurnBeginLogic        = builder.CreateTurnBeginLogic();
            // The updater is built from the two controllers created just above, so it has to
            // follow them.
            gaugeUpdater          = builder.CreateGaugeUpdater(activeSkillController,extraController);
            // Gauges stay frozen until ChargeStart or ChargeResume enables the updater.
            gaugeUpdater.SetEnable(false);
            bot                     = builder.CreateBot(this);
            targetDecider          = builder.CreateTargetDecision();

            // The hate list starts empty and is filled by SetupHate, which Spawn calls.
            hate = builder.CreateHateList(this);

            CurrentHPForUI = currentSpec.Core.HP;

            // Stops any screen-out direction left over from an earlier run before TankEventArgs is
            // rebuilt from the wave and action parameter tables.
            screenOutBehaviour.Stop();
            var param              = new TankEventArgs.Desc();
            param.stageCategoryAccessor = new TankEventStageCategory( DBaccessor.DB.Instance.BattleWaveParam );
            param.actionCategoryAccessor = new TankEventActionCategory( DBaccessor.DB.Instance.BattleActionParam );
            eventArg                = new TankEventArgs(param);
        }

        /// <summary>
        /// 一時的に増加行動ゲージの更新器をすげ替える
        /// </summary>
        /// <param name="newUpdater"></param>
        public void OverwriteGaugeUpdater(IAdditionalGaugeUpdate newUpdater)
        {
            // A null argument installs the Nil updater so gaugeUpdater is never null and
            // UpdateGauges can call it unconditionally; the next Initialize replaces whatever is
            // set here with the builder's updater.
            if (null == newUpdater)
            {
                gaugeUpdater = NilAdditionalGaugeUpdate.Instance;
                return;
            }

            gaugeUpdater = newUpdater;
        }

        /// <summary>
        /// 画面外演出を再生する。
        /// </summary>
        public void PlayScreenOutDirection()
        {
            screenOutBehaviour.Play(this);
        }
        public void StopScreenOutDirection()
        {
            screenOutBehaviour.Stop();
        }

        public void UpdateDirection(float elapsedSecond)
        {
            screenOutBehaviour.Update(elapsedSecond);
        }


        /// <summary>
        /// Returns false when no bot was built, otherwise the bot's own decision result.
        /// </summary>
        public bool TryBotDecideAction()
        {
            if (null == bot)
            {
                return false;
            }
            return bot.TryDecide();
        }


        /// <summary>
        /// Dead actors skip the wave preparation of their passive skills.
        /// </summary>
        public void WaveBegin(int waveCount)
        { if( IsAlive )
            {
                passiveSkillController.StandbyWave(waveCount);
            }
        }

        /// <summary>
        /// Passive skills get a chance to trigger before the turn only for living actors.
        /// </summary>
        public void PreTurnBegin()
        { if (IsAlive)
            {
                // ユニットの先制判定
                passiveSkillController.MightTrigger();
            }
        }

        public void TurnBegin()
        {
            // The builder may return no turn-begin logic; in that case, and for dead actors, the
            // hook is skipped.
            if (null != onTurnBeginLogic && IsAlive)
            {
                onTurnBeginLogic.OnTurnBegin(this);
            }
        }

        public void TurnEnd()
        { if (IsAlive)
            {
                statusEffects.IterateTurn();
            }

            // The turn counter advances even for a knocked-out actor; only the effect countdown is
            // skipped.
            ++PassedTurnCount;
        }

        public void KnockOut()
        // 同キャラ再配置 または 落ちた時の最大行動回数に依存しているので
        // 安易に修正入れてはいけない
        {
            // ActiveSkill
            if( this == BattleFixUI.Instance.GetExtraStandbyActor() )
            {
                // If this actor was the one standing by for an extra action, the extra switch is
                // re-enabled for it before it leaves the action processor.
                BattleFixUI.Instance.SetEnableExtraSwitch(true, this);
            }

            BattleManager mgr = BattleManager.Instance;
            mgr.ActionProcessor.Remove(this); // これを行うと、アクティブスキルや追加行動を実行できなくなる
            // Effects and charge are cleared after removal so that none persist into a later
            // Spawn.
            ClearStatusEffect();
            ClearActionCharge();
        }

        /// <summary>
        /// リスポンするコアを再生成する
        /// </summary>
        /// <param name="isFirst"></param>
        /// <param name="hpAmount">0より大きければ体力を0からこの量だけ回復させる。0指定なら全快させる。</param>
        public void Spawn(bool isFirst, int hpAmount = 0)
        {
            screenOutBehaviour.Stop();

            // Effects and charge are cleared before the core is copied, so none of them survive a
            // respawn.
            ClearStatusEffect();
            ClearActionCharge();

            // Core
            baseSpec.Core.CopyValues(currentSpec.Core);
            // Core values are copied with CopyValues first. With hpAmount above zero, HP is then
            // forced to 0 and healed: with MaxHP 100, hpAmount 40 gives HP 40 and 150 is capped at
            // 100. With 0, HP stays as copied.
            if (0 < hpAmount)
            {
                currentSpec.Core.HP = 0;
                ApplyRecovery(hpAmount);
            }
            CurrentHPForUI = currentSpec.Core.HP;

            // ヘイトをセットアップ
            SetupHate();

            // Skill
            passiveSkillController.ResetTrigger();

            // ActiveSkill
            activeSkillController.Unlock();
            // Unlock comes before Reset because ActionGauge.Reset does nothing while a gauge is
            // locked.
            activeSkillController.Reset();
            if (HasExtra)
            {
                extraController.Unlock();
                extraController.Reset();
            }

            // Always passes true, so every spawn, not just the first, enables the updater and
            // charges the active-skill gauges by rate One.
            ChargeStart(true);

            // A first spawn is not added to ActionProcessor here; only respawns re-add the actor,
            // undoing the removal done in KnockOut.
            if (false == isFirst)
            {
                BattleManager mgr = BattleManager.Instance;
                mgr.ActionProcessor.Add(this); // これを行うと、アクティブスキルや追加行動を実行できるようになる
            }
        }

        public void ApplyDamage(int damage, ref int dstOverDamage, bool cantKill = false)
        {
            const int INITIAL_OVER_DAMAGE = 0;

            // Example: HP 30 and damage 50 make HP -20, so dstOverDamage becomes 20 and HP is
            // clamped to 0.
            currentSpec.Core.HP -= damage;

            dstOverDamage = INITIAL_OVER_DAMAGE;
            if (0 > currentSpec.Core.HP)
            {
                dstOverDamage = TBMath.Abs(currentSpec.Core.HP);

                currentSpec.Core.HP = 0;
            }

            // 墓守り
            if (cantKill && currentSpec.Core.HP <= 0)
            {
                // With cantKill the same hit leaves HP 1 and dstOverDamage 0; a hit that leaves HP
                // above zero is unaffected.
                currentSpec.Core.HP = 1;
                dstOverDamage = 0;
            }
        }

        public void ApplyRecovery(int recovery)
        {
            // Example: HP 90, MaxHP 100 and recovery 30 give 100. Only the upper bound is applied
            // here.
            currentSpec.Core.HP = TBMath.Min(currentSpec.Core.HP + recovery, currentSpec.Core.MaxHP);
        }

        public void SetupHate()
        {
            if (null == hate)
            {
                return;
            }
            // Clearing first makes each call, such as one per Spawn, rebuild the list from the
            // current rival roster instead of adding to it.
            hate.Clear();

            //敵だけを登録します。
            Actor[] ue = BattleManager.Instance.Info.Team.GetMembers(joinTeam.teamId.GetRivalID());
            for (int i = 0; i < ue.Length; i++)
            {
                if (null == ue[i])
                {
                    continue;
                }
                // Every non-null rival starts at the same hate value, read from common key-value
                // entry 20017u; HateList.Set floors it at zero.
                int cSetteings = DBaccessor.DB.Instance.CommonKeyValue.get_value_int(20017u);
                hate.Set(ue[i], cSetteings);
            }
        }

        /// <summary>
        /// Null hate list or null actor is ignored.
        /// </summary>
        public void ApplyHate(Actor who, int amount)
        {
            if (null == hate || null == who)
            {
                return;
            }
            // HateList.Add registers an unknown actor at 0 before adding and floors the result at
            // 0.
            hate.Add(who, amount);
        }
        public void GetBestHates(System.Collections.Generic.List<Actor> dstBests, System.Collections.Generic.List<Actor> optionalSafeList = null)
        {
            if (null == hate || null == dstBests)
            {
                return;
            }
            // dstBests is cleared and refilled with every actor tied at the highest hate; see
            // HateList.GetBests.
            hate.GetBests(dstBests, optionalSafeList);
        }



        public bool IsSick(uint actionDefUid)
        {
            return (statusEffects.Exist(actionDefUid)) ? (true) : (false);
        }
        public bool IsSickGroup(uint actionDefUid)
        {
            return (statusEffects.ExistGroup(actionDefUid)) ? (true) : (false);
        }
        public bool IsSickBadStatus()
        {
            return (statusEffects.ExistBadStatus());
        }
        /// <summary>
        /// Returns true on the first StunDefaultEffectDefs entry present and writes it to
        /// causeByActionDefUid. If none is present and isThroughShort is false, effect 214u is also
        /// checked through IsIgnoreShort.
        /// </summary>
        public bool IsStunDefault(ref uint causeByActionDefUid, bool isThroughShort = false)
        {
            uint sickUid;
            for (int i = 0; i < DBaccessor.BattleActionDef_accessor.StunDefaultEffectDefs.Length; ++i)
            {
                sickUid = DBaccessor.BattleActionDef_accessor.StunDefaultEffectDefs[i];
                if (statusEffects.Exist(sickUid)) // default ID
                {
                    causeByActionDefUid = sickUid;
                    return true;
                }
            }

            if (isThroughShort) {
                return false;
            }

            // IsIgnoreShort returns false only when effect 214u applies, so the negation reports a
            // stun in that case.
            return !IsIgnoreShort(ref causeByActionDefUid);
        }
        /// <summary>
        /// Same shape as IsStunDefault, but over StunActiveSkillEffectDefs.
        /// </summary>
        public bool IsStunActiveSkill(ref uint causeByActionDefUid, bool isThroughShort = false)
        {
            uint sickUid;
            for (int i = 0; i < DBaccessor.BattleActionDef_accessor.StunActiveSkillEffectDefs.Length; ++i)
            {
                sickUid = DBaccessor.BattleActionDef_accessor.StunActiveSkillEffectDefs[i];
                if (statusEffects.Exist(sickUid)) // default ID
                {
                    causeByActionDefUid = sickUid;
                    return true;
                }
            }

            if (isThroughShort) {
                return false;
            }

            return !IsIgnoreShort(ref causeByActionDefUid);
        }
        /// <summary>
        /// Extra actions consult only their own table; effect 214u is not checked for them.
        /// </summary>
        public bool IsStunExtra(ref uint causeByActionDefUid)
        {
            uint sickUid;
            for (int i = 0; i < DBaccessor.BattleActionDef_accessor.StunExtraEffectDefs.Length; ++i)
            {
                sickUid = DBaccessor.BattleActionDef_accessor.StunExtraEffectDefs[i];
                if (statusEffects.Exist(sickUid)) // default ID
                {
                    causeByActionDefUid = sickUid;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Dispatches on the action's category from BattleActionParam; categories not listed never
        /// count as stunned.
        /// </summary>
        public bool IsStun(uint actionUid, ref uint causeByActionDefUid)
        {
            var actionParam = DBaccessor.DB.Instance.BattleActionParam;
            var actionCategory = actionParam.get_category(actionUid);
            switch ((uint)actionCategory)
            {
                case (uint)BattleActionEffect.Category.DEFAULT:
                    return IsStunDefault(ref causeByActionDefUid);
                case (uint)BattleActionEffect.Category.ACTIVE_EFFECT:
                    return false; // アクティブスキルは状態異常を解除する側なので、機能しないことを明示する
                case (uint)BattleActionEffect.Category.ACTIVE:
                    return IsStunActiveSkill(ref causeByActionDefUid);
                case (uint)BattleActionEffect.Category.ExtraAction:
                    return IsStunExtra(ref causeByActionDefUid);
            }
            return false;
        }

        /// <summary>
        /// Returns true (not blocked) when effect 214u is absent, or when
        /// BattleCalculator.IsIgnoreShortOnAction accepts that effect's arg0 from BattleActionDef.
        /// Otherwise it sets the cause to 214u and returns false.
        /// </summary>
        private bool IsIgnoreShort(ref uint causeByActionDefUid)
        {
            uint ignoreSickDefUid = 214u;
            if (false == statusEffects.Exist(ignoreSickDefUid))
            {
                return true;
            }

            int actionRange = DBaccessor.DB.Instance.BattleActionDef.get_arg0(ignoreSickDefUid);
            if (BattleCalculator.IsIgnoreShortOnAction(actionRange))
            {
                return true;
            }

            causeByActionDefUid = ignoreSickDefUid;
            return false;
        }

        public bool TryAddStatusEffect(BattleCommand command, out int amount)
        {
            amount = 0;
            DBaccessor.BATTLEACTIONPARAM_EFFECTS param = command.GetSubParam();

            BattleParameterEffect addEffect = new BattleParameterEffect();

			// The effect is built from the command's sub-parameter: action id, arg0 as the amount,
			// and the effective turn count; priority is always 0.
			addEffect.actionDefUid      = (uint)param.action;
			addEffect.amount            = param.arg0;
			addEffect.leftTurnCount     = param.effectiveTurn;
            addEffect.priority          = 0;
            // Set when the actor applies the effect to itself; the flag is read by
            // BattleParameterEffectList.
            addEffect.skipIterateTurn   = ( command.RootAction.From == this );

            // The challenge counter is notified before Add, so it counts the attempt even if the
            // list rejects the effect.
            BattleManager.Instance.Challange.MightCountStatusEffect(addEffect.actionDefUid);

            // amount stays 0 unless the list accepts the effect.
            if (statusEffects.Add(command.RootAction.From, addEffect))
            {
                amount = addEffect.amount;
                return true;
            }
            return false;
        }

        public void ClearStatusEffect()
        {
            statusEffects.RemoveAll(false);
        }

        public bool TryRemoveStatusEffect(BattleCommand command, System.Collections.Generic.List<uint> dstRemovedActionDefUids)
        {
            DBaccessor.BATTLEACTIONPARAM_EFFECTS param = command.GetSubParam();
            // 解除カテゴリ
            DBaccessor.BattleActionDef_accessor accessor = DBaccessor.DB.Instance.BattleActionDef;
            // The removal category and method come from arg0 and arg1 of the command's
            // BattleActionDef; the sub-parameter's arg0 is read differently for each method.
            uint targetCategory       = (uint)accessor.get_arg0( command.ActionDefUid );
            uint removeType           = (uint)accessor.get_arg1( command.ActionDefUid );

            switch (removeType)
            {
                // （アクションID内の）カテゴリ指定
                case (uint)BattleActionEffect.StatusEffectRemoveType.GROUP_IN_CATEGORY:
                    // Here the sub-parameter's arg0 is a group id passed together with the
                    // category.
                    return statusEffects.RemoveGroupAndCategory((uint)param.arg0, targetCategory, dstRemovedActionDefUids, true);

                // 指定したカテゴリからランダム
                case (uint)BattleActionEffect.StatusEffectRemoveType.RANDOM:
                    // Here arg0 is the number of effects to remove at random.
                    int removeCount = param.arg0; // 解除数として捉える
                    return statusEffects.RemoveRandomFromCategory(targetCategory, removeCount, dstRemovedActionDefUids, true);

                // 指定カテゴリ全部
                case (uint)BattleActionEffect.StatusEffectRemoveType.CATEGORY:
                  // This case does not write removed IDs into dstRemovedActionDefUids; any other
                  // removeType returns false.
                  return statusEffects.RemoveCategory(targetCategory, true);
            }

            return false;
        }

        /// <summary>
        /// ゲージの更新を行います。
        /// 対象はアクティブスキルと追加行動です。
        /// </summary>
        /// <param name="elapsedSecond"></param>
        public void UpdateGauges( float elapsedSecond )
        {
            // The UI is refreshed only on frames where the updater is enabled, so a paused actor's
            // gauge display is not pushed.
            if( gaugeUpdater.IsEnable() )
            {
                gaugeUpdater.Update( elapsedSecond );
                BattleManager.Instance.Views.FixUI.MightApplyGauges(this);
            }
        }

        public void SetAttackTarget(Actor target)
        {
            if (null == target)
            {
                attackTarget = TeamIndex.Unjoin;
            }
            else
            {
                attackTarget = target.JoinTeam;
            }
        }
        
        /// <summary>
        /// Null teamInfo returns null without touching the target. Otherwise targetDecider chooses
        /// the target, and a null choice resets attackTarget to Unjoin; teamInfo itself is not
        /// passed on.
        /// </summary>
        public Actor TrySetAttackTarget(TeamInfo teamInfo)
        {
            if (null == teamInfo)
            {
                return null;
            }

            Actor target = targetDecider.Decide(this); // 攻撃対象決定ロジック
            SetAttackTarget(target);

            return target;
        }

        public int GetRandomUsableSkillSlotIndex()
        {
            int slotCount = activeSkillController.GetSlotNum;
            // Starts at a random slot, then walks forward with wraparound so each slot is tried
            // once: with 3 slots and start 2, the order is 2, 0, 1.
            int currentIndex = RandomValueGenerator.Instance.Range(0, (slotCount - 1));

            for (int i = 0; i < slotCount; ++i)
            {
                // 次のスロットに、装備が存在しているか、チャージが溜まっているか
                bool usable = (0 != (actionSettings.skillUid[currentIndex])) && ActiveSkill.IsExecutable(currentIndex);
                // A slot qualifies only if actionSettings.skillUid holds a nonzero uid at that
                // index and the controller reports the slot full and unlocked.
                if (usable)
                {
                    return currentIndex;
                }
                currentIndex = (currentIndex + 1) % slotCount;
            }
            // Returns -1 when no slot qualifies.
            return -1;
        }

        public void ChargeStart(bool isFirst = false)
        {
            gaugeUpdater.SetEnable(true);
            if (isFirst)
            {
                // ActionGauge.Charge scales rate One by the gauge capacity; locked gauges ignore
                // it.
                activeSkillController.Charge(TBFixedDecimal.One);
            }
        }
        /// <summary>
        /// Pause and resume only toggle the updater; gauge contents stay as they are.
        /// </summary>
        public void ChargePause()
        {
            gaugeUpdater.SetEnable(false);
        }
        public void ChargeResume()
        {
            gaugeUpdater.SetEnable(true);
        }
        /// <summary>
        /// Disables the updater, then empties the gauges and refreshes the UI; locked gauges keep
        /// their amount because ActionGauge.Lose skips them.
        /// </summary>
        public void ChargeClear()
        {
            gaugeUpdater.SetEnable(false);
            activeSkillController.Lose();
            if (HasExtra)
            {
                extraController.Lose();
            }
            BattleManager.Instance.Views.FixUI.MightApplyGauges(this);
        }

        /// <summary>
        /// 追加行動を発生させることが出来るか？
        /// </summary>
        /// <param name="isIgnoreActionUid">すでに実行が確定しているならtrueにしてください。</param>
        /// <returns></returns>
        public bool IsExecutableExtraAction(bool isIgnoreActionUid = false)
        {
            if (false == HasExtra)
            {
                return false;
            }

            // Unless the caller says execution is already decided, an actor with no lethal action
            // uid configured cannot trigger an extra action.
            if (false == isIgnoreActionUid && 0 == actionSettings.lethalActionUid)
            {
                return false;
            }
            // Otherwise the extra gauge must be both full and unlocked.
            return (extraController.IsFull && extraController.IsUnlocked);
        }

        /// <summary>
        /// <para>追加行動用ゲージをロックする。</para>
        /// <para>既にロックされていればfalseを返す。</para>
        /// </summary>
        public bool TryLockExtraGauge()
        {
            if (false == HasExtra)
            {
                return false;
            }
            if (extraController.IsLocked)
            {
                return false;
            }

            // The team index is passed as the lock argument.
            extraController.Lock( joinTeam.teamIndex );
            return true;
        }
        /// <summary>
        /// <para>追加行動用ゲージのロック解除をする。</para>
        /// <para>既にロック解除されていればfalseを返す。</para>
        /// </summary>
        public bool TryUnlockExtraGauge()
        {
            if (false == HasExtra)
            {
                return false;
            }
            // Returns false when the gauge is already unlocked, so callers can tell whether this
            // call changed the state.
            if (extraController.IsUnlocked)
            {
                return false;
            }

            extraController.Unlock();
            return true;
        }

		/// <summary>
		/// 追加行動用ゲージのクールタイムを進める
		/// </summary>
		/// <param name="savingSecond"></param>
		public void SavingExtraGaugeCoolTime(TBFixedDecimal savingSecond)
		{
			if (false == HasExtra)
			{
				return;
			}

			// Forwarded to ActionGauge.ClockForward, which ignores it while locked.
			extraController.ClockForward(savingSecond);
		}

        /// <summary>
        /// 追加行動用ゲージをリセットする
        /// </summary>
        public void ResetExtraGauge()
        {
            if ( !HasExtra )
            {
                return;
            }

            extraController.Reset();
        }

        public TBFixedDecimal GetExtraGaugeRate()
        {
            // Returns zero when there is no extra controller.
            return HasExtra ? extraController.Rate : TBFixedDecimal.Zero;
        }

        public bool IsFront()
        {
            // Team indices 0, 1 and 2 are front; 3 and above are back.
            return 3 > JoinTeam.teamIndex;
        }
        public bool IsBack()
        {
            return !IsFront();
        }
        public string GetName()
        {
            // In multiplayer, names for the own team come from lobby data by team index instead of
            // from character data.
            if (Common.GameStatus.IsMulti && TeamID.Own == joinTeam.teamId)
            {
                return Photon.LobbyData.Instance.GetActorName(JoinTeam.teamIndex);
            }

            // Fallback name returned when there is no commander uid or no name key.
            const string NO_COMMANDER_NAME = "ボコ";
            string name = NO_COMMANDER_NAME;
            uint characterInfoUid = CommanderUid;
            if (0 == characterInfoUid)
            {
                return name;
            }

            uint nameKey = DBaccessor.DB.Instance.CharacterInfo.get_name(characterInfoUid);
            if (0 == nameKey)
            {
                return name;
            }
            // The name key from CharacterInfo is resolved through MessageManager.
            name = MessageManager.Instance.GetMessage(nameKey);
            return name;
        }

        public void ClearActionCharge()
        {
            chargeStatus.Clear();
        }

        public void SetActionCharge(uint actionDefUid)
        {
            chargeStatus.Charge(actionDefUid);
        }

        public bool HasCharging(uint actionDefUid)
        {
            return chargeStatus.HasCharging(actionDefUid);
        }

        /// <summary>
        /// セットした行動の解放時に演出キューの対象になる行動を設定する。
        /// </summary>
        /// <param name="actionParamUid"></param>
        public void MightStandbyDischarge(uint actionParamUid)
        {
            // ActionChargeStatus ignores a zero uid and keeps the current target.
            chargeStatus.MightSetActionOnDischarge(actionParamUid);
        }

        /// <summary>
        /// 指定した行動の解放で状態異常を発動できるか。
        /// </summary>
        public bool CanDischarge(uint actionParamUid)
        {
            // True only while a charge is held and actionParamUid equals the target set by
            // MightStandbyDischarge.
            return chargeStatus.CanDischarge(actionParamUid);
        }
    }
}
