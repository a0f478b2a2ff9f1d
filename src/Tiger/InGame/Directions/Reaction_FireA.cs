/*
 * Plays a tank's damage reaction and applies the HP change exactly once. The change is applied
 * either by the damage animation's event or, when a hit-stop sheet was found, when that sheet's
 * time-scale finishes. GeneratePresetOption turns a BattleAction into options. Extra actions pull
 * the camera back and last 2 seconds without shaking. Active skills shake hard, and other actions
 * shake lightly. Hit stop is requested for extra or skill actions, or on the final wave once the
 * rival team has lost. A static flag lets only the first instance built while it is clear pick up
 * a sheet. Update ends the reaction after the exit interval, resetting the split view and
 * returning a pulled-back camera.
 */
using UnityEngine;

namespace Tiger.InGame.Directions
{
	public class Reaction_FireA : IBattleDirection
	{
		private const string DamageDirectionSheetName = "OnDamagedBySkill";
		private const string DeadDirectionSheetName = "OnDeadBySkill";

		private const float DefaultDirectionLength = 0.5f;
		private const float ExtraDirectionLength = 2.0f;

		public enum CameraShakeLevel
		{
			None,
			Small,
			Large,
		}

		public enum HitStopMode
		{
			None,
			OnDamage,	// 攻撃されたとき
			OnDead,		// ダメージを受けて撃破されたとき
		}

		public struct OptionEffect
		{
			public bool useAnotherReaction;
			public HitStopMode hitStopMode;
			public CameraShakeLevel shakeLevel;
		}

		/// <summary>
		/// Shared by all instances. Set when the first instance that wants hit stop looks up a
		/// sheet.
		/// </summary>
		public static bool isAlreadySetupEffectDirectionOnTurn = false;

		private DirectionUtility.ReactionUIDesc reactionData;
		private Actor applier;
		private Actor receiver;
		private AnimationDriven damaged;
		private TimeWait exitInterval;
		private bool isFinish;
		private float directionLength = DefaultDirectionLength;
		private OptionEffect option;
		private CameraController camera;
		private DirectionEffectSheet effectSheet;

		public Reaction_FireA(Actor receiver, Actor applier, DirectionUtility.ReactionUIDesc reactionDesc,
			OptionEffect option)
		{
			this.option = option;
			this.applier = applier;
			this.receiver = receiver;
			this.reactionData = reactionDesc;

			// The flag is set even if FindEffectSheet returns null. In that case the null sheet
			// makes the animation event apply the HP instead.
			if (HitStopMode.None != option.hitStopMode && !isAlreadySetupEffectDirectionOnTurn)
			{
				this.effectSheet = FindEffectSheet(option);
				isAlreadySetupEffectDirectionOnTurn = true;
			}
			else
			{
				this.effectSheet = null;
			}

			// ApplyHP is given to the animation only when there is no sheet, and OnFinishHitStop
			// runs only when there is one. This way the damage is applied once in either case.
			this.damaged = new AnimationDriven(receiver,
				TankAnimationID.Damage,
				null == this.effectSheet ? new AnimationDriven.OnPlayEvent(this.ApplyHP) : null, // Hitstop判定があればアニメーション後に与える
				applier.CommanderRarity);
			// The camera is picked by the receiver's team index, so an attack on either side moves
			// that side's camera.
			this.camera = BattleManager.Instance.Views.Cameras[receiver.JoinTeam.teamId.ToInt()];
			
			
			// Example: an extra action gives 2.0 seconds; any other gives 0.5 seconds.
			this.directionLength = option.useAnotherReaction ? ExtraDirectionLength : DefaultDirectionLength;
			this.exitInterval = new TimeWait(directionLength, null, BattleDirectionTyming.OnLastInActor);
		}

		public static OptionEffect GeneratePresetOption(BattleAction action)
		{
			var info = BattleManager.Instance.Info;
			var isIntervene = info.Team.IsLose(TeamID.Rival) && info.Stage.IsFinalWave;
			var isExtra = action.IsExtra();
			var isSkill = action.IsActiveSkill();

			OptionEffect opt = new OptionEffect();

			if(isExtra)
			{
				opt.useAnotherReaction = true;
				opt.shakeLevel = CameraShakeLevel.None;
			}
			else if(isSkill)
			{
				opt.useAnotherReaction = false;
				opt.shakeLevel = CameraShakeLevel.Large;
			}
			else
			{
				opt.useAnotherReaction = false;
				opt.shakeLevel = CameraShakeLevel.Small;
			}

			
			if (isExtra || isSkill || isIntervene)
			{
				// Example: an overkill level of None gives OnDamage and the "OnDamagedBySkill"
				// sheet. Any other level gives OnDead and "OnDeadBySkill".
				opt.hitStopMode = (Effects.DamageScore.Level.None == action.EvaluateOverKillLevel()) ? HitStopMode.OnDamage : HitStopMode.OnDead;
			}
			else
			{
				opt.hitStopMode = HitStopMode.None;
			}

			return opt;
		}

		public bool IsFinish()
		{
			return this.isFinish;
		}

		public void Play()
		{
			MightRequestTalk ();

			this.exitInterval.Play();

			// アクションよっては引く
			if(this.option.useAnotherReaction)
			{
				// A negative fraction leaves the camera where it is. Update still calls
				// ReturnToHome for this option.
				int fraction = this.camera.GetLocatorIndexFraction();
				if(0 <= fraction)
				{
                    this.camera.MoveToLocation(fraction,CameraController.LocationMove.OnCrash);
				}
			}

			this.damaged.Play();

			// HitStop 仕込まれていたら、ダメージ反映は HitStop のコールバックへ
			if (null == this.effectSheet)
			{
				this.isFinish = true;
			}
			else
			{
				// The listener is attached before the sheet plays, so its time-scale finish
				// reaches OnFinishHitStop and applies the HP.
				this.effectSheet.timeScale.onFinish.AddListener(this.OnFinishHitStop);
				DirectionTool.Instance.Play(effectSheet);
			}

			// None is 0, so it shakes nothing. Small and Large are both above 0, and only Large
			// passes true for a strong shake.
			if (0 < (int)this.option.shakeLevel)
			{
				this.camera.Shake(CameraShakeLevel.Large == this.option.shakeLevel);
			}
		}

		public void Update(float elapsedSecond)
		{
			this.damaged.Update(elapsedSecond);
			this.exitInterval.Update(elapsedSecond);

			if(this.exitInterval.IsFinish())
			{
				if(null != this.camera)
				{
					// Resets the split view's direction to 0 once the reaction ends.
					BattleManager.Instance.Views.Split.Direction = 0f;
				}

				// 引いてたらカメラを戻す
				if(this.option.useAnotherReaction)
				{
					this.camera.ReturnToHome();
				}
				this.isFinish = true;
			}
		}

		public float GetDirectionLength()
		{
			return this.directionLength;
		}

		public Actor GetActor()
		{
			return this.receiver;
		}

		public BattleDirectionTyming GetTyming()
		{
			return BattleDirectionTyming.OnLastInActor;
		}

		public void ApplyHP()
		{
			// The amount that OnReceivedDamage returns is what gets reported to the applier's
			// side.
			int amount = DirectionUtility.OnReceivedDamage(this.receiver, this.reactionData);
			DirectionUtility.OnAppliedDamage(this.applier, this.receiver, amount);
		}

		private void OnFinishHitStop()
		{
			this.ApplyHP();

			if (null != this.effectSheet)
			{
				// Removed after use so that a later play of the same sheet does not apply this
				// receiver's HP again.
				this.effectSheet.timeScale.onFinish.RemoveListener(this.OnFinishHitStop);
			}
		}

		private DirectionEffectSheet FindEffectSheet(OptionEffect option)
		{
			// Without a DirectionTool no sheet can be found, so the reaction falls back to the
			// animation event.
			if (null == DirectionTool.Instance)
			{
				return null;
			}

			string sheetName =
				(HitStopMode.OnDamage == option.hitStopMode)
					? DamageDirectionSheetName
					: DeadDirectionSheetName;
			if(string.IsNullOrEmpty(sheetName))
			{
				return null;
			}

			return DirectionTool.Instance.FindSheet(sheetName);
		}

		private void MightRequestTalk()
		{
			// Only own tanks that are still above 0 HP can trigger a damage talk.
			if (TeamID.Own != receiver.JoinTeam.teamId) // 味方だけが対象
				return;

			if (0 >= receiver.CurrentSpec.Core.HP) // 撃破されてたら抜ける
				return;
			
			// 割合判定
			var maxHp = new brivovio.TBFixedDecimal(receiver.CurrentSpec.Core.MaxHP);
			// Example: MaxHP 1000 gives an invoke threshold of 250 and a dead threshold of 100. A
			// hit of 300 requests the quarter talk. A hit of 200 leaving 80 HP requests the
			// ten-percent talk instead.
			var invokeRate = maxHp * new brivovio.TBFixedDecimal(0.25f);
			var deadRate = maxHp * new brivovio.TBFixedDecimal(0.1f);

			if (invokeRate.GetInt() < reactionData.amount)
			{
				// 瀕死
				BattleCharaTalkManager.Instance.RequestCharaTalk ((uint)CharaTalk.Situation.LessThanQuarterHPRemete, receiver);

			}
			else if (deadRate.GetInt() > receiver.CurrentSpec.Core.HP)
			{
				// HPが10%以下
				BattleCharaTalkManager.Instance.RequestCharaTalk ((uint)CharaTalk.Situation.LessThanTenHPDamagedByEnemy, receiver);
			}

			//一度でも一定ダメージを受けた。
			BattleCharaTalkManager.Instance.IsDamagedToOwn = true;

		}
	}
}
