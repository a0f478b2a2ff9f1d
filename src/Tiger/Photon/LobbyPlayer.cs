/*
 * Describes one lobby participant: profile values, six card member slots, a tank, a lobby state, a
 * costume, the auto-battle setting, load progress and the in-game actors bound to the player.
 * LobbyData stores these players by actor number and reads them by deck slot. Four ready flags are
 * set from numeric control codes through SetReady and ClearReady.
 */
using System.Collections.Generic;

namespace Tiger.Photon
{
	public class LobbyPlayer
	{
		public string	PlayerName;
		public int		PlayerLevel;
		public int		PlayerIcon;
		public long PlayerProfileId;
		public long PlayerClub;

		public const int CARD_MAX = 6;
		public class CardMembers
		{
			public Caltenex.WebNetwork.NwoCard card;
		}
		/// <summary>
		/// The constructor gives each slot an empty CardMembers whose card stays null until
		/// assigned. LobbyData.LobbyUserCreateDeck reads card.card_id from all six slots.
		/// </summary>
		public CardMembers[]	members = new CardMembers[ CARD_MAX ];

		public Caltenex.WebNetwork.NwoTank	Tank;

		//プレイヤーの状態
		public enum PlayerState
		{
			NONE,
			AUTH,
			LOBBY,
			READY_BATTLE,
			BATTLE_NORMAL,
			BATTLE_AUTO,
			END,
	        KICK,
		}
		/// <summary>
		/// プレイヤー状態
		/// </summary>
		public PlayerState State;

		/// <summary>
		/// ルーム作成者フラグ
		/// </summary>
		public bool IsHost;

		/// <summary>
		/// キャラ見た目
		/// </summary>
		public class LeaderCostume
		{
			public uint hair;
			public uint body;
		}
		public LeaderCostume		PlayerCostume;

		/// <summary>
		/// プレイヤー自動バトル設定
		/// </summary>
		public bool BattleAutoSetting;

		/// <summary>
		/// マッチング抽選済みのプレイヤー
		/// </summary>
		public bool MatchReady{ get; set; }

		/// <summary>
		/// インゲーム中のロード進捗状況（0.0f～1.0f）
		/// </summary>
		public float Indicator{ get; private set; }

		/// <summary>
		/// Filled by AddMyActor through LobbyData.AddActor, and MyActors exposes this same list
		/// rather than a copy.
		/// </summary>
		List< Tiger.InGame.Actor >	_myActorList;
		public List< Tiger.InGame.Actor > MyActors{ get { return _myActorList; } }

		public LobbyPlayer()
		{
			for( int i = 0; i < CARD_MAX; ++i )
			{
				members[ i ] = new CardMembers();
			}
			ResetReady();
			_myActorList	= new List< Tiger.InGame.Actor >();
			MatchReady = false;
			Indicator = 0.0f;
		}

		/// <summary>
		/// アクターを追加
		/// </summary>
		/// <param name="actor"></param>
		public void AddMyActor( Tiger.InGame.Actor actor )
		{
			_myActorList.Add( actor );
		}

		/// <summary>
		/// 進捗値を更新
		/// </summary>
		public void SetIndicator( float val )
		{
			Indicator = val;
		}

		public bool StartReady { get; set; }
		public bool EndReady   { get; set; }
		public bool BattleEndReady   { get; set; }
		public bool LoadEndReady   { get; set; }
		/// <summary>
		/// 準備完了を設定
		/// </summary>
		/// <param name="controlCode"></param>
		public void SetReady( int controlCode )
		{
			// Codes other than these four are ignored and leave every flag unchanged.
			if( controlCode == 1002 )
			{
				StartReady = true;
			}
			else if( controlCode == 1001 )
			{
				EndReady = true;
			}
			else if( controlCode == 1003 )
			{
				BattleEndReady = true;
			}
			else if( controlCode == 1016 )
			{
				LoadEndReady = true;
			}

		}
		/// <summary>
		/// 準備完了を解除
		/// </summary>
		/// <param name="controlCode"></param>
		public void ClearReady( int controlCode )
		{
			// Handles only the 1002 and 1001 flags; ResetReady clears all four.
			if( controlCode == 1002 )
			{
				StartReady = false;
			}
			else if( controlCode == 1001 )
			{
				EndReady = false;
			}

		}

		/// <summary>
		/// 準備完了フラグリセット
		/// </summary>
		public void ResetReady()
		{
			StartReady = false;
			EndReady = false;
			BattleEndReady = false;
			LoadEndReady = false;
		}
	}
}
