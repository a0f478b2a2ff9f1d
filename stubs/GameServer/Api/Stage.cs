// Stand-in for the game server's stage/* actions: a stage's battle is laid out from the master tables
// at stage/start and kept on the user until stage/finish settles it.
using System;
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;

namespace GameServer
{
	public partial class User
	{
		// The stage being played (0: none), its rivals' drops by rival uid, and each stage's record.
		public uint playing_stage;
		public Dictionary<int, List<NwoContent>> playing_drops = new Dictionary<int, List<NwoContent>>();
		public Dictionary<uint, NwoStage> stages = new Dictionary<uint, NwoStage>();
	}

	static class StageApi
	{
		internal static Dictionary<string, string> Row(string table, uint uid)
		{
			return MasterData.Rows(table).FirstOrDefault(r => r["uid"] == uid.ToString());
		}

		internal static uint[] Cells(Dictionary<string, string> row, string column)
		{
			return row[column].Split(',').Where(v => v.Trim().Length > 0).Select(v => uint.Parse(v)).ToArray();
		}

		internal static NwoStage Record(User user, uint stageId)
		{
			if (!user.stages.TryGetValue(stageId, out NwoStage stage))
			{
				stage = new NwoStage { stage_id = stageId, is_new = true };
				user.stages[stageId] = stage;
			}
			return stage;
		}

		// The waves from the stage's first one along nextTo, each rival with the drops of its table row.
		[Route("stage/start")]
		static void Start(Call call)
		{
			uint stageId = call.Get<uint>("stage_id");
			var stage = Row("StageInfo", stageId) ?? throw new Refused(1, 0, "no such stage");
			var param = Row("BattleStageParam", uint.Parse(stage["battleStage"])) ?? throw new Refused(1, 0, "no battle for the stage");
			User user = call.User;
			var waves = new List<NwoStagewave>();
			var rivals = new List<NwoStagerival>();
			var drops = new List<NwoStagedrop>();
			user.playing_drops.Clear();
			for (uint waveId = uint.Parse(param["beginWave"]); waveId != 0 && waves.All(w => w.wave_id != waveId);)
			{
				var wave = Row("BattleWaveParam", waveId) ?? throw new Refused(1, 0, "no such wave");
				var rivalUids = new List<int>();
				foreach (uint tank in Cells(wave, "tanks"))
				{
					if (tank == 0)
					{
						rivalUids.Add(0);
						continue;
					}
					int uid = rivals.Count + 1;
					var rival = new NwoStagerival { uid = uid, table_id = (int)tank, drop = new int[0] };
					var rivalRow = Row("BattleRivalParam", tank);
					var contents = new List<NwoContent>();
					foreach (uint item in rivalRow == null ? new uint[0] : Cells(rivalRow, "dropSettings").Where(i => i != 0))
					{
						drops.Add(new NwoStagedrop { uid = drops.Count + 1, reality = 1 });
						rival.drop = rival.drop.Append(drops.Count).ToArray();
						contents.Add(new NwoContent { group = 3, id = item, num = 1 });
					}
					user.playing_drops[uid] = contents;
					rivals.Add(rival);
					rivalUids.Add(uid);
				}
				uint[] next = Cells(wave, "nextTo");
				waves.Add(new NwoStagewave { wave_id = (int)waveId, next_wave = next.Select(n => (int)n).ToArray(), rival_list = rivalUids.ToArray() });
				waveId = next.Length > 0 ? next[0] : 0;
			}
			user.playing_stage = stageId;
			call.Put("replace", "stage_wave_list", waves);
			call.Put("replace", "stage_rival_list", rivals);
			call.Put("replace", "stage_drop_list", drops);
			call.Put("replace", "continue_cost", 0);
		}
	}
}
