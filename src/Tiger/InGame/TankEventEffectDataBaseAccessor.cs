/*
 * Wraps a core effect accessor so callers can seek by tank event. Seek reads the event's variable
 * argument at varArgIndex from the TankEvent table and passes it, with the tank and grade, to the
 * core accessor. GetParticleUid and GetSoundUid then read whatever the last Seek selected, so Seek
 * must come first.
 */
using UnityEngine;
using DBaccessor;

namespace Tiger.InGame {
	/// <summary>
	/// TankEventの、エフェクトライブラリから得たパーティクルUID、サウンドUIDを、
	/// 必要に応じて使い分けるアクセッサです.
	/// </summary>
	public class TankEventEffectDataBaseAccessor {
		private ITankEffectDataBaseAccessor coreAccessor; // 実際にテーブルから参照を行うアクセッサ.
		private TankEvent_accessor tankEventAccessor;

		public TankEventEffectDataBaseAccessor(ITankEffectDataBaseAccessor core, TankEvent_accessor tankEvent) {
			this.coreAccessor = core;
			this.tankEventAccessor = tankEvent;
		}

		public void Seek(uint tankInfoUid, uint tankEventUid, int varArgIndex, int gradeIndex) {
			// TankEventの方からデータIDを取る.
			int VariableEffectArg = tankEventAccessor.get_varArg(tankEventUid, varArgIndex);
			coreAccessor.Seek(tankInfoUid, VariableEffectArg, gradeIndex);
		}

		public uint GetParticleUid() {
			return coreAccessor.GetParticleUid();
		}
		public uint GetSoundUid() {
			return coreAccessor.GetSoundUid();
		}
	}
}
