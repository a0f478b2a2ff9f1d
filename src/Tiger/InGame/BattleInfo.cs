/*
 * Holds the state of one battle: stage, teams, item drops, raid progress and user settings. It
 * also builds the rival team for each wave. Setup must run first. It fills the user list and the
 * own team, prepares the stage, prepares drops only when the game status allows drops, and clears
 * raid state. StandbyWaveRivals then reads the stage's current wave and fills the rival team by
 * PvP, raid or normal-wave rules. It returns a pipeline that has already been told to load those
 * rivals.
 */
namespace Tiger.InGame
{
	public class BattleInfo
	{
		Info.StageInfo	stage;

		public Info.StageInfo Stage
		{
			get
			{
				return stage;
			}
		}

		TeamInfo	team;

		public TeamInfo Team
		{
			get
			{
				return team;
			}
		}

		DropInfo	drop;

		public DropInfo Drop
		{
			get
			{
				return drop;
			}
		}

		RaidInfo	raid;

		public RaidInfo Raid
		{
			get
			{
				return raid;
			}
		}

		UserInfo	user;

		public UserInfo User
		{
			get
			{
				return user;
			}
		}

		/// <summary>
		/// バトルの外部情報クラス
		/// </summary>
		public BattleInfo()
		{
			stage = new Info.StageInfo();
			team = new TeamInfo();
			drop = new DropInfo();
			raid = new RaidInfo();
			user = new UserInfo();
		}

		public void Setup(uint stageParamUid, Actor[] players, BattleUserSetting[] userSettings)
		{
			user.Clear();
			// players and userSettings are read at the same index, so userSettings must have an
			// entry wherever players holds an actor. An actor is added to the user list only when
			// both entries are non-null, but the own team still receives the whole players array,
			// nulls included.
			for(int i = 0; i < players.Length; ++i)
			{
				if(players[i] != null && userSettings[i] != null)
				{
					user.Add(players[i], userSettings[i]);
				}
			}

			team.SetMember(TeamID.Own, players);

			stage.Setup(stageParamUid);

			if (Tiger.Common.GameStatus.CanDropItem)
			{
				drop.Setup();
			}

			raid.Clear();
		}

		public TeamBuildPipeline StandbyWaveRivals()
		{
			TeamBuildPipeline loadPipeline = null;

			// The pipeline is created and given its load processor inside CreateRivals, so the
			// caller gets one that is already loading.
			CreateRivals(stage.CurrentWave, out loadPipeline);

			return loadPipeline;
		}

		public bool IsDecisionWaveEnd()
		{
			return Team.IsDecisionEnd();
		}

		Actor[] CreateRivals(DBaccessor.BATTLEWAVEPARAM waveParam, out TeamBuildPipeline dstLoadingPipeline)
		{
			TeamID	rivalTeam = TeamID.Rival;
			// Five rival slots: a null slot means no tank there, and its entry in rivalsUID is
			// left at zero.
			Actor[] rivals		= new Actor[5];

			uint[]	rivalsUID	= new uint[rivals.Length];

			TeamLoadProcessor	processor = null;

			dstLoadingPipeline = new TeamBuildPipeline(TeamID.Rival, BattleObjectLife.WaveEnd);  //決定フラグが呼ばれるまではロードを保持する

			team.Clear(TeamID.Rival);

			if (Tiger.Common.GameStatus.IsPvP)
			{
				IOutGameDataConverter adapter = new PvPRivalDataConverter(OutGame.PvPMatchingControl.rivalDeck);

				for (uint p = 0; p < rivals.Length; ++p)
				{
					BattleUserSetting userSetting = adapter.CreateUserSetting(p, rivalTeam);
					rivals[p] = adapter.ConvertToActor(p, rivalTeam, userSetting);
					// PvP rivals are converted from the matching deck rather than looked up by
					// uid, so every recorded uid is zero and resources are chosen through the
					// adapter's selector.
					rivalsUID[p] = 0;
				}

				// アダプター前提なのでdbではなくテーブル参照になる
				IResourceSelector selector = adapter.CreateResourceSelector();
				processor = new UserTeamLoadProcessor(dstLoadingPipeline, selector);
				team.SetMember(TeamID.Rival, rivals);
			}
			else if (Tiger.Common.GameStatus.IsRaid)
			{
				// Raid battles put only the boss in slot 0; the other four slots stay empty with
				// uid 0.
				rivalsUID[0] = BattleManager.Instance.FixedDataBase.Raid.BossRivalUid;
				rivals[0] = Actor.CreateInitializedRival(rivalsUID[0], waveParam.uid, 0);

				for (var i = 1; i < 5; ++i)
				{
					rivals[i] = null;
					rivalsUID[i] = 0;
				}
				processor = new PresetRivalTeamLoadProcessor(dstLoadingPipeline, rivalsUID);
				team.SetMember(TeamID.Rival, rivals);

				DataAccessor.IRaidProperty prop = BattleManager.Instance.FixedDataBase.Raid;
				// HP and level are overwritten after SetMember but before SetTarget, so the
				// starting HP that RaidInfo measures damage from is the boss's remaining HP from
				// the raid data.
				rivals[0].CurrentSpec.Core.HP = prop.BossLeftHp;
				rivals[0].CurrentHPForUI = rivals[0].CurrentSpec.Core.HP;
				rivals[0].CurrentSpec.Core.Lv = prop.BossLevel;

				Raid.SetTarget(rivals[0]);
			}
			else
			{
				for(int r = 0; r < 5; ++r)
				{
					// Normal waves read uids from the wave's tanks table. For example, a zero at
					// index 2 leaves rivals[2] null but still passes 0 to the processor in that
					// position.
					rivalsUID[r] = waveParam.tanks[r];
					rivals[r] = rivalsUID[r] == 0 ? null : Actor.CreateInitializedRival(rivalsUID[r], waveParam.uid, r);
				}

				processor = new PresetRivalTeamLoadProcessor(dstLoadingPipeline, rivalsUID);
				team.SetMember(TeamID.Rival, rivals);
			}

			dstLoadingPipeline.Load(processor);
			ShowWaveInfoLog(stage.CurrentWave, rivalsUID);
			return rivals;
		}

		void ShowWaveInfoLog(DBaccessor.BATTLEWAVEPARAM data, uint[] rivalsUID)
		{
		}
	}
}
