/*
 * Holds one battle's stage data (waves, rivals, drops, continue cost and raid start), reached
 * through the shared instance in current. Waves map a wave and slot to a drop-table uid, and
 * rivals are joined with drops into per-rival lists of drop item kinds. Clear resets every field,
 * and the raid getters return defaults when no raid is set.
 */
namespace Tiger.InGame
{
	using System.Collections.Generic;

	using Caltenex.WebNetwork;

	public class BattleData
	{
		public BattleData()
		{
		}

		public static BattleData current
		{
			get
			{
				return Tiger.Common.Data.Instance.BattleData;
			}
		}

		public List<NwoStagewave>  Waves   { get; set; }
		public List<NwoStagerival> Rivals  { get; set; }
		public List<NwoStagedrop>  Drops   { get; set; }
		public int                ContinueCost { get; set; }
		public NwoRaidStart       Raid         { get; set; }

		public void Clear()
		{
			this.Waves = null;
			this.Rivals = null;
			this.Drops = null;
			this.ContinueCost = 0;
			this.Raid = null;
		}

		public bool IsValidOnPresetStage()
		{
			// Drops only needs to be non-null, and an empty list passes.
			return !this.Waves.IsNullOrEmpty() && !this.Rivals.IsNullOrEmpty() && this.Drops != null;
		}

		public int PublishDropKey(uint waveParamUid, int tankIndexInWaveParam)
		{
			var publish = -1;

			if (this.Waves.IsNullOrEmpty())
			{
				return publish;
			}

			var targetWave = this.Waves.Find(w => w.wave_id == waveParamUid);

			if (targetWave == null || targetWave.rival_list == null)
			{
				return publish;
			}

			// A missing wave or an index past the rival list returns -1.
			if (tankIndexInWaveParam >= targetWave.rival_list.Length)
			{
				return publish;
			}

			// ドロップテーブルのuidが入る
			return targetWave.rival_list[tankIndexInWaveParam];
		}

		public Dictionary<int, List<DropInfo.DropItemType>> CreateDropItemTable()
		{
			var result = new Dictionary<int, List<DropInfo.DropItemType>>();

			if (this.Rivals.IsNullOrEmpty())
			{
				return result;
			}

			for (var i = 0; i < this.Rivals.Count; i++)
			{
				var r = this.Rivals[i];
				var v = this.ConvertToDropItemType(r.drop);
				// A duplicate rival uid makes Dictionary.Add throw.
				result.Add(r.uid, v);
			}

			return result;
		}

		private List<DropInfo.DropItemType> ConvertToDropItemType(int[] drop)
		{
			var result = new List<DropInfo.DropItemType>();
			for (var i = 0; i < drop.Length; i++)
			{
				// Every drop id must exist in Drops. Results stay in id order, and a reality
				// outside 0..2 becomes Nil.
				var d = this.Drops.Find(x => x.uid == drop[i]);
				var type = DropInfo.DropItemType.Nil;
				switch (d.reality)
				{
				case 0:
					type = DropInfo.DropItemType.Coin;
					break;
				case 1:
					type = DropInfo.DropItemType.Normal;
					break;
				case 2:
					type = DropInfo.DropItemType.Rare;
					break;
				default:
					break;
				}

				result.Add(type);
			}

			return result;
		}

		public uint GetRaidBossLevel() { return this.Raid == null ? 0 : this.Raid.level; }

		/// <summary>
		/// With no raid, the left HP is 1, not 0.
		/// </summary>
		public int GetRaidBossLeftHp() { return this.Raid == null ? 1 : (int)this.Raid.current_hp; }

		public uint GetRaidBossRivalUid() { return this.Raid == null ? 0 : this.Raid.battle_rival_param_id; }

		public uint GetRaidRoundLimit() { return this.Raid == null ? 0 : this.Raid.round_count; }
	}
}
