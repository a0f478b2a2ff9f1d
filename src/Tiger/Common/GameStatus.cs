/*
 * Static holder of battle state: callers set the mode and result, while scene, host role and
 * derived checks are computed on every read. Host status comes from PhotonManager, and in-game
 * means the active scene is named Battle.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Tiger.Photon;

namespace Tiger.Common
{
	public static class GameStatus
	{
		public enum UserPosition
		{
			Guest = 0,
			Host = 1,
		}

		public enum BattleMode
		{
			Unselected = 0,
			Single = 1,
			Multi = 2,
			PvP = 3,
			Raid = 4,
		}

		public enum BattleResult
		{
			Nil = 0,
			Win = 1,
			Lose = 2
		}

		/// <summary>
		/// Defaults to Unselected, so every mode check is false until this is set.
		/// </summary>
		public static BattleMode CurrentBattleMode { get; set; }
		public static UserPosition CurrentPosition { get { return IsHost ? UserPosition.Host : UserPosition.Guest; } }
		/// <summary>
		/// Defaults to Nil; nothing here resets it, so IsWin and IsLose reflect the last value set.
		/// </summary>
		public static BattleResult CurrentResult { get; set; }
		public static bool IsRetire { get; set; }

		public static bool IsInGame { get { return SceneManager.GetActiveScene().name == "Battle"; } }
		public static bool IsOutGame { get { return !IsInGame; } }
		public static bool IsSingle { get { return BattleMode.Single == CurrentBattleMode; } }
		public static bool IsMulti { get { return BattleMode.Multi == CurrentBattleMode; } }
		public static bool IsPvP { get { return BattleMode.PvP == CurrentBattleMode; } }
		public static bool IsRaid { get { return BattleMode.Raid == CurrentBattleMode; } }

		/// <summary>
		/// Evaluated through PhotonManager.Instance on every access, including by CurrentPosition
		/// and IsGugst.
		/// </summary>
		public static bool IsHost { get { return PhotonManager.Instance.IsHostConnect; } }
		public static bool IsGugst { get { return !IsHost; } }

		public static bool IsWin { get { return BattleResult.Win == CurrentResult; } }
		public static bool IsLose { get { return BattleResult.Lose == CurrentResult; } }

		//アイテムドロップが可能か
		public static bool CanDropItem { get { return IsSingle || IsMulti; } }

		//コンティニューが可能か
		public static bool CanContinue { get { return IsSingle || IsMulti; } }
	}
}
