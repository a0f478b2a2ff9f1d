using brivovio;
using UnityEngine;

namespace Tiger.InGame
{
	// バトルの設定
	public class BattleUserSetting : IBattleUserSetting
	{
		/// 所属（trueはログイン中のプレイヤー）
		private bool Mine {
			// Fixed at construction; only the other flags can be changed later.
			get;
			set;
		}

		/// 援軍を殺されてない
		public bool AliveOwner {
			private get;
			set;
		}

		/// オートバトルON
		public bool Auto {
			private get;
			set;
		}

		/// オート時のエクストラ使用を許可
		public bool UseExtraOnAuto {
			private get;
			set;
		}

		/// <summary> コンストラクタ </summary>
		public BattleUserSetting( bool isMine, bool isAuto, bool canUseExtraOnAuto )
		{
			Mine = isMine;
			// Every setting starts with its reinforcement owner alive.
			AliveOwner = true;
			Auto = isAuto;
			UseExtraOnAuto = canUseExtraOnAuto;
		}

		/// <summary> ログイン中のプレイヤーか </summary>
		public bool IsMine()
		{
			return Mine;
		}

		/// <summary> 援軍が生きているか </summary>
		public bool IsAliveOwner()
		{
			return AliveOwner;
		}

		/// <summary> オートか </summary>
		public bool IsAuto()
		{
			return Auto;
		}

		/// <summary> オート時にエクストラを使えるか </summary>
		public bool CanUseExtraOnAuto()
		{
			return UseExtraOnAuto;
		}
	}
}
