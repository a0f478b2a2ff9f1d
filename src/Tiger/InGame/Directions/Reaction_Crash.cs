/*
 * Plays a tank's knock-out reaction as a three-step sequence: a start delay, the crash animation
 * whose event calls OnDown, and a one-second tail. The constructor knocks the victim out at once.
 * For a rival victim, it also starts a 0.6-second timer; when the timer ends, Update hides that
 * tank's attached UI. A static flag lets only the first crash built while the flag is clear pick a
 * direction sheet. Play disables the victim's EnablePerform. If the victim is a rival and the
 * rival team has lost, Play also switches button blocking to the out-of-wave timing and turns off
 * the back key.
 */
using System;
using Tiger.InGame.UI;

namespace Tiger.InGame.Directions
{
	public class Reaction_Crash : IBattleDirection
	{
		private const string DefaultDirectionSheetName = "OnCrash";
		private const string FromHitStopDirectionSheetName = "OnCrashFromHitStop";

		/// <summary>
		/// Seconds before a rival's attached UI is hidden. The timer is started in the constructor
		/// but only counts down through this direction's Update.
		/// </summary>
		private const float HP_INVISIBLE_WAIT_TIME = 0.6f;	// 鯖から返答が来るまで気持ち的に

		/// <summary>
		/// Shared by every instance. Once any crash has chosen its sheet, later crashes get a null
		/// sheet and play none in OnDown while this stays true.
		/// </summary>
		public static bool isAlreadySetupEffectDirectionOnTurn = false;

		private Effects.DamageScore.Level overkillLevel = Effects.DamageScore.Level.None;

		// State
		private Sequence sequencer = null;
		private Actor victim = null;
		private Actor assailant = null;
		private TankAttachUI attachUI = null;
		private TimeWait hpInvisibleWaitTime = null;
		private string playingSheet = null;

		public Reaction_Crash(Actor victim, Actor assailant,bool isCauseBySkill ,
			Effects.DamageScore.Level overkillLevel)
		{
			this.overkillLevel = overkillLevel;
			this.victim = victim;
			this.assailant = assailant;

			// Start delay is the float that TBrand's Range gives for the bounds 0 and 0.5.
			var waitStart = new brivovio.TBrand().Range(new brivovio.TBFixedDecimal(0f), new brivovio.TBFixedDecimal(0.5f)).GetFloat();
			var delay = new TimeWait(waitStart, null, BattleDirectionTyming.OnLastInActor);

			// OnDown is handed to the animation as its event callback, so the crash effects, talk
			// and progress happen when the animation fires, not in Play.
			var animationDriven = new AnimationDriven(victim, TankAnimationID.Crash, OnDown, assailant.CommanderRarity);
			var turnEnd = new TimeWait(1.0f, null, BattleDirectionTyming.OnLastInActor);
			// IsFinish and GetDirectionLength both defer to this sequence, so the length is delay
			// plus animation length plus 1 second.
			sequencer = new Sequence(delay, animationDriven, turnEnd);

			// The victim is marked knocked out as soon as the direction is built, before Play is
			// called.
			this.victim.KnockOut();

			// 敵なら演出引数を直接して、HPUIを待って消す
			if (this.victim.JoinTeam.teamId == TeamID.Rival)
			{
				this.hpInvisibleWaitTime = new TimeWait(HP_INVISIBLE_WAIT_TIME, null, BattleDirectionTyming.OnLastInActor);
				this.hpInvisibleWaitTime.Play();

				// If no view exists, attachUI stays null and HpInvisibleUpdate only clears the
				// timer.
				TankView tankView = BattleManager.Instance.Views.GetTankView(this.victim);
				if (null != tankView)
				{
					this.attachUI = tankView.attachUI;
				}
			}

			// Example: with the flag clear and isCauseBySkill true, the sheet is
			// "OnCrashFromHitStop". With the flag already set, it is null whatever isCauseBySkill
			// is.
			this.playingSheet =
				isAlreadySetupEffectDirectionOnTurn
					? null
					: isCauseBySkill
						? FromHitStopDirectionSheetName
						: DefaultDirectionSheetName;

			// Set even when this instance chose a sheet, so the next crash built gets none.
			isAlreadySetupEffectDirectionOnTurn = true;
		}

		public bool IsFinish()
		{
			return this.sequencer.IsFinish();
		}

		public void Play()
		{
			this.sequencer.Play();
			this.victim.EnablePerform = false;

			this.LastCrash();
		}

		public void Update(float elapsedSecond)
		{
			this.sequencer.Update(elapsedSecond);
			this.HpInvisibleUpdate(elapsedSecond);
		}

		public float GetDirectionLength()
		{
			return this.sequencer.GetDirectionLength();
		}

		public Actor GetActor()
		{
			return this.victim;
		}

		public BattleDirectionTyming GetTyming()
		{
			return BattleDirectionTyming.OnLastInActor;
		}

		private void OnDown()
		{
			DirectionUtility.ClearStatusEffectIcon(this.victim);

			DirectionUtility.OnDown(this.assailant, this.victim);
			BattleDirector directionPlay = BattleManager.Instance.Director;
			directionPlay.PlayCrash(this.victim);

			if (this.victim.JoinTeam.teamId == TeamID.Rival)
			{
				BattleCharaTalkManager.Instance.RequestCharaTalk((uint)CharaTalk.Situation.EnemyTankCrashedByOwn, this.assailant);
			}

			// 撃破時の演出ここで
			var tool = DirectionTool.Instance;
			// A missing tool, a null sheet name or an unknown sheet skips the effect without
			// error.
			if (null != tool && !string.IsNullOrEmpty(this.playingSheet))
			{
				var sheet = tool.FindSheet(this.playingSheet);
				if (null != sheet)
				{
					// The sheet's damage part is told to use its default and to play at this
					// crash's overkill level.
					sheet.damage.useDefault = true;
					sheet.damage.playOnLevel = this.overkillLevel;
					tool.Play(sheet);
				}
			}

			// 味方がやられたらプログレス
			if (TeamID.Own == this.victim.JoinTeam.teamId)
			{
				// Only a knocked-out own tank adds DefeatOwn to progress. Rival knock-outs instead
				// request the crashed-by-own talk above.
				BattleManager.Instance.Progress.Add(BattleProgress.DefeatOwn);
			}
		}

		/// <summary>
		/// Hides the UI once after the timer ends, then nulls both fields so later calls do
		/// nothing.
		/// </summary>
		private void HpInvisibleUpdate(float elapsedSecond)
		{
			if (null != this.hpInvisibleWaitTime)
			{
				this.hpInvisibleWaitTime.Update(elapsedSecond);
				if (this.hpInvisibleWaitTime.IsFinish())
				{
					if (null != this.attachUI)
					{
						this.attachUI.SetVisible(false);
						this.attachUI = null;
					}

					this.hpInvisibleWaitTime = null;
				}
			}
		}

		private void LastCrash()
		{
			// Only the crash that leaves the rival team lost blocks input for the wave exit.
			if (this.victim.JoinTeam.teamId == TeamID.Rival &&
				BattleManager.Instance.Info.Team.IsLose(TeamID.Rival))
			{
				var provider = Tiger.InGame.UI.ButtonBlockProvider.Instance;
				if(null != provider)
				{
					provider.ChangeTyming(ButtonBlockTyming.OnOutOfWave);
				}
				BackKeyService.Instance.SetEnable(false);
			}
		}
	}
}
