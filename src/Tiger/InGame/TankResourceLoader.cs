/*
 * Finds a tank's body-model uid in the TankInfo table and asks the loader base to request that
 * model as a GameObject. CreateEntity then packs the loaded prefab and the tank info uid into an
 * entity, so a SetLoadTargets method must run before it. Clear resets both uids to Nil.
 */
using UnityEngine;
using DBaccessor;

namespace Tiger.InGame
{
	/// <summary>
	/// Loads a tank's body model.
	/// </summary>
	public class TankResourceLoader : ResourceLoader<TankResourceEntity>
	{
		private uint tankInfoUid;
		private uint modelUid;

		public void SetLoadTargetsFromTankInfo(uint tankInfoUid)
		{
			this.tankInfoUid = tankInfoUid;
			modelUid = DB.Instance.TankInfo.get_modelBody(tankInfoUid);
			MightRequest<GameObject>(modelUid);
		}

		public void SetLoadTargetsFromRivalParam(uint rivalParamUid)
		{
			SetLoadTargetsFromTankInfo(DB.Instance.BattleRivalParam.get_tank(rivalParamUid));
		}

		public override TankResourceEntity CreateEntity()
		{
			TankResourceEntity entity;
			entity.prefabTankBody = GetEntity<GameObject>(modelUid);
			entity.referenceSeUID = tankInfoUid;
			return entity;
		}

		protected override void Clear()
		{
			tankInfoUid = Nil;
			modelUid = Nil;
		}
	}
}
