/*
 * Holds the lobby and match data for Photon play as a lazily created singleton. This covers room
 * request settings, error flags, a lobby player table keyed by actor number, and deck-slot arrays
 * that map each slot to an actor. Initialize must run before other members, because the
 * collections stay null until then. Lobby updates fill the live player list and deck index, and
 * CopyDecideMatchingData snapshots both into the decided copies. Deck-slot lookups go through
 * GetPlayer, which reads the live data when PhotonManager reports offline mode and the decided
 * copies otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tiger.Photon
{
	/// <summary>
	/// ロビー用データ管理クラス
	/// </summary>
	public class LobbyData
	{
		/// <summary>
		/// ルーム作成用パラメータ
		/// </summary>
		public class RoomParam
		{
			public bool		CreateOrder;
			public string	RoomName;
			public string	MasterServerAddress;
			public Int64	stage_id;
			public Int64	event_id;

			/// <summary>
            /// コメント
            /// </summary>
			public string	RoomComment;

			/// <summary>
			///　自分が募集時に設定する職業
			/// </summary>
			public int RecruitType;

          
            /// <summary>
            /// 推奨レベル制限のON/OFF
            /// </summary>
            public bool RecommendLimit;

            /// <summary>
            /// 時短バトルモードのON/OFF
            /// </summary>
            public bool FastMode;


			/// <summary>
            /// 参加タイプ
            /// </summary>
			public int join_type;

			/// <summary>
			/// 初期化
			/// </summary>
			public RoomParam() { ResetParam(); }

			/// <summary>
			/// Called by the constructor and by CloseGameData, so both leave the same defaults.
			/// With CreateOrder false, IsCreateRoom reports a join rather than a create.
			/// </summary>
			public void ResetParam()
			{
				CreateOrder			= false;
				RoomName			= "TigerRoom1";
				MasterServerAddress	= string.Empty;
				stage_id			= 0;
				event_id			= 0;
				RoomComment			= string.Empty;
				RecruitType 		= 4;
                RecommendLimit      = false;
                FastMode            = false;
				join_type 			= 0;
			}
		}

		/// <summary>
		/// エラーパラメータ
		/// </summary>
		public class ErrorParam
		{
			/// <summary> イベント切断理由 </summary>
			public DisconnectCause	cause;
			/// <summary> DNS解決やサーバーに対して失敗した時 </summary>
			public bool	NetworkConnectionError;
			/// <summary> ルーム取得失敗 </summary>
			public bool	joinerror;

			/// <summary>
			/// 初期化
			/// </summary>
			public ErrorParam()
			{
				cause					= DisconnectCause.Exception;
				NetworkConnectionError	= false;
				joinerror				= false;
			}
		}

        ErrorParam _error;

		private static LobbyData _instance = null;

        public static LobbyData Instance
        {
            // Creates the object on first read but does not call Initialize. Until Initialize
            // runs, members that touch the dictionaries or arrays throw NullReferenceException.
            get { CreateInstance(); return _instance; }
        }

		public static void CreateInstance()
		{
			if (_instance == null)
			{
				_instance = new LobbyData();
			}
		}
		/// <summary>
		/// PHOTON_MEMBER_MAX is the room capacity handed to CreateRoom. DECK_MEMBER_MAX sizes the
		/// slot arrays, where each slot holds an actor number or 0 for an empty slot.
		/// </summary>
		public const int PHOTON_MEMBER_MAX = 10;
		public const int DECK_MEMBER_MAX = 5;
		/// <summary>
		/// Keyed by Photon actor number. The decided list is a separate dictionary copied from this
		/// one that holds the same LobbyPlayer objects.
		/// </summary>
		Dictionary<int, LobbyPlayer> _playerList;
		Dictionary<int, LobbyPlayer> _decidePlayerList;
		/// <summary>CoopDataアクターインデックス</summary>
		int[] _decidePlayerIndex;
		/// <summary>自身のアクターインデックス</summary>
		public int MyActorIndex;

		/// <summary> キックされた際の理由 </summary>
		public int KickReason{ get; set; }
		
		/// <summary> ランダムマッチしたデッキデータ </summary>
		int[] _deckPlayerIndex ;

		/// <summary>
		/// Yields -1 when MyActorIndex is absent from the live deck index, for example after
		/// RemoveIndex has zeroed its slot.
		/// </summary>
		public int MyDeckIndex{ get { return PhotonActorConvertDeckIndex(MyActorIndex); } }
		public int SelectedDeckId{ get; private set; }
		public int SelectedTeamId{ get; private set; }


		public long BattleSeed{ get; private set; }

		RoomParam _roomParam;

		/// <summary>
		/// ルーム設定
		/// </summary>
		public RoomParam GetRoomData(){ return _roomParam; }

		/// <summary>
		/// エラーデータアクセス
		/// </summary>
		public ErrorParam GetError(){ return _error; }

		/// <summary>
		/// デッキインデックス
		/// </summary>
		public int[] DeckIndex{ get { return _deckPlayerIndex; } }

		/// <summary>
		/// データ初期化
		/// </summary>
		public void Initialize()
		{
			_roomParam				= new RoomParam();
			_error					= new ErrorParam();
			_playerList				= new Dictionary<int, LobbyPlayer>();
			_decidePlayerList		= new Dictionary<int, LobbyPlayer>();
			// Both fields start as one shared array. Until SetDeckIndex replaces _deckPlayerIndex,
			// a write through either field is seen through the other.
			_deckPlayerIndex = _decidePlayerIndex = new int[DECK_MEMBER_MAX];
			KickReason = 0;
			BattleSeed = 0;
		}

		/// <summary>
		/// ルーム作成リクエストか
		/// </summary>
		/// <returns></returns>
		public bool IsCreateRoom()
		{
			return _roomParam.CreateOrder;
		}

		/// <summary>
		/// エラー情報リセット
		/// </summary>
		public void ClearError()
		{
			_error.cause				= DisconnectCause.Exception;
			_error.NetworkConnectionError	= false;
			_error.joinerror			= false;
		}

		/// <summary>
		/// ロビー時の情報クリア
		/// </summary>
		public void CloseGameData()
		{
			// Leaves the deck slot arrays and the selected deck and team IDs untouched;
			// ClearInGameData zeroes the slot arrays separately.
			_roomParam.ResetParam();
			_playerList.Clear();
			_decidePlayerList.Clear();
			ClearError();
			MyActorIndex	= 0;
			KickReason = 0;
			BattleSeed = 0;
		}

		/// <summary>
		/// デッキ情報クリア
		/// </summary>
		public void ClearInGameData()
		{
			// Zeroes the arrays in place rather than reallocating them, so every slot reads as
			// empty while the array references are kept.
			System.Array.Clear( _deckPlayerIndex, 0, _deckPlayerIndex.Length );
			System.Array.Clear( _decidePlayerIndex, 0, _decidePlayerIndex.Length );
		}

		/// <summary>
		/// ジョインエラー中か
		/// </summary>
		/// <returns></returns>
		public bool IsJoinError()
		{
			return _error.joinerror;
		}

		/// <summary>
		/// プレイヤーリスト
		/// </summary>
		/// <returns></returns>
		public Dictionary<int, LobbyPlayer> PlayerDataList()
		{
			return _playerList;
		}
		/// <summary>
		/// 抽選後のメンバーリスト
		/// </summary>
		/// <returns></returns>
		public Dictionary<int, LobbyPlayer> DecidePlayerList()
		{
			return _decidePlayerList;
		}

		/// <summary>
		/// ホストプレイヤーのインデックス取得
		/// </summary>
		/// <returns></returns>
		public int GetHostPlayerIndex()
		{
			// Keys are copied so the loop indexes a fixed array. The first player flagged IsHost,
			// in dictionary enumeration order, wins, and -1 means no player is flagged.
			int [] keys = new int[ _playerList.Keys.Count ];
			_playerList.Keys.CopyTo( keys, 0 );

			for( int i = 0; i < keys.Length; ++i )
			{
				if( _playerList[ keys[i] ].IsHost )
				{
					return keys[i];
				}
			}

			return -1;
		}

		/// <summary>
		/// 自プレイヤーデータ
		/// </summary>
		/// <returns></returns>
		public LobbyPlayer GetMyPlayerInfo()
		{
			// Online this reads the decided snapshot, so it returns null until
			// CopyDecideMatchingData has copied this actor's entry.
			if( PhotonManager.Instance.OfflineMode )
			{
				return _playerList.ContainsKey( MyActorIndex)?  _playerList[ MyActorIndex ] : null;
			}
			else
			{
				return _decidePlayerList.ContainsKey( MyActorIndex)?  _decidePlayerList[ MyActorIndex ] : null;
			}
		}

		/// <summary>
		/// デッキインデックスからプレイヤーデータ
		/// </summary>
		/// <param name="deckindex"></param>
		/// <returns></returns>
		public LobbyPlayer GetPlayer( int deckindex )
		{
			// deckindex must lie within the slot array or the access throws. An empty slot
			// resolves to actor 0 and returns null unless a player is stored under key 0.
			if( PhotonManager.Instance.OfflineMode )
			{
				int photonactor = DeckIndexCovertPhotonActor( deckindex );
				if( _playerList.ContainsKey( photonactor ) )
				{
					return _playerList[ photonactor ];
				}
			}
			else
			{
				int photonactor = _decidePlayerIndex[ deckindex ];
				if( _decidePlayerList.ContainsKey( photonactor ) )
				{
					return _decidePlayerList[ photonactor ];
				}
			}
			return null;
		}

		/// <summary>
		/// アクターを紐付け
		/// </summary>
		/// <param name="actor"></param>
		/// <param name="deckindex"></param>
		public void AddActor( Tiger.InGame.Actor actor, int deckindex )
		{
			LobbyPlayer player = GetPlayer( deckindex );
			if( player != null )
			{
				player.AddMyActor( actor );
			}
		}


		/// <summary>
		/// 名前の取得
		/// </summary>
		/// <param name="deckindex"></param>
		/// <returns></returns>
		public string GetActorName( int deckindex )
		{
			LobbyPlayer player = GetPlayer( deckindex );
			if( player != null )
			{
				return player.PlayerName;
			}

			return "defaultPlayer";
		}

		/// <summary>
		/// アクターの体色取得
		/// </summary>
		/// <param name="deckindex"></param>
		/// <returns></returns>
		public UInt32 GetLeaderBody( int deckindex )
		{
			LobbyPlayer player = GetPlayer( deckindex );
			if( player!= null )
			{
				return player.PlayerCostume.body;
			}
			return 0;
		}

		/// <summary>
		/// アクターの髪色取得
		/// </summary>
		/// <param name="deckindex"></param>
		/// <returns></returns>
		public UInt32 GetLeaderHair( int deckindex )
		{
			LobbyPlayer player = GetPlayer( deckindex );
			if( player!= null )
			{
				return player.PlayerCostume.hair;
			}
			return 0;
		}

		/// <summary>
		/// アクターの自動設定フラグ
		/// </summary>
		/// <param name="deckindex"></param>
		public bool GetCanUseExtraOnAuto( int deckindex )
		{
			LobbyPlayer player = GetPlayer( deckindex );
			if( player!= null )
			{
				return player.BattleAutoSetting;
			}
			// Defaults to true when the slot has no player, unlike the sibling getters, which fall
			// back to a name, 0 or 0.0f.
			return true;
		}

		/// <summary>
		/// アクターのロード進捗セット
		/// </summary>
		/// <param name="deckindex"></param>
		/// <param name="value"></param>
		public void SetPlayerLoadingIndicator( int deckindex, float value )
		{
			LobbyPlayer player = GetPlayer( deckindex );
			if( player != null )
			{
				player.SetIndicator( value );
			}
		}

		/// <summary>
		/// アクターのロード進捗
		/// </summary>
		/// <param name="deckindex"></param>
		/// <returns></returns>
		public float GetPlayerLoadingIndicator( int deckindex )
		{
			LobbyPlayer player = GetPlayer( deckindex );
			if( player != null )
			{
				return player.Indicator;
			}
			return 0.0f;
		}

		/// <summary>
		/// デッキインデックスデータ
		/// </summary>
		/// <param name="rcvDeckIdx"></param>
		public void SetDeckIndex( int[] rcvDeckIdx )
		{
			// Stores the caller's array itself rather than a copy, so RemoveIndex later writes
			// into that same array.
			_deckPlayerIndex = rcvDeckIdx;
		}

		/// <summary>
		/// インデックス削除
		/// </summary>
		/// <param name="actor"></param>
		public void RemoveIndex( int actor )
		{
			// Only the first slot holding this actor is set to 0, and an actor that is not in the
			// index is ignored.
			int index = System.Array.IndexOf<int>( _deckPlayerIndex, actor );
			if( index != -1 )
			{
				_deckPlayerIndex[ index ] = 0;
			}
		}

		/// <summary>
		/// プレイヤー番号からデッキ番号を取得(オフラインで使用のみ)
		/// </summary>
		/// <param name="actorno"></param>
		/// <returns></returns>
		public int PhotonActorConvertDeckIndex( int actorno )
		{
			// Linear search of the live index that returns the slot position or -1. With {5, 9, 0,
			// 0, 0}, actor 9 gives 1 and actor 4 gives -1.
			return System.Array.IndexOf<int>( _deckPlayerIndex, actorno );
		}

		/// <summary>
		/// インデックスからプレイヤー番号を取得
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public int DeckIndexCovertPhotonActor( int index )
		{
			if( PhotonManager.Instance.OfflineMode )
			{
				return _deckPlayerIndex[ index ];
			}
			else
			{
				return _decidePlayerIndex[ index ];
			}
		}

		/// <summary>
		/// デッキデータの構築
		/// </summary>
		/// <returns></returns>
		public OutGame.Deck LobbyUserCreateDeck()
		{
			// Builds one team per deck.team entry from the decided index, and a slot holding 0
			// gets six null cards and a null tank. For example, decided index {3, 7, 0, 0, 0}
			// fills team 0 from actor 3 and team 1 from actor 7, leaving the other teams empty.
			OutGame.Deck deck = new OutGame.Deck();
			for( uint i = 0; i < deck.team.Length; i++ )
			{
				deck.team[ i ] = new OutGame.Team();
				deck.team[ i ].card = new OutGame.Card[ 6 ];

				if( _decidePlayerIndex[ i ] == 0 )
				{
					for( int c = 0; c < 6; c++ )
					{
						deck.team[ i ].card[ c ] = null;
					}
					deck.team[ i ].tank = null;
				}
				else
				{
					// Throws KeyNotFoundException if the slot's actor is missing from the decided
					// list.
					LobbyPlayer p = _decidePlayerList[ _decidePlayerIndex[i] ];

					uint tank_id = p.Tank.tank_id;

					for( int m = 0; m < 6; m++ )
					{
						// A card_id of 0 marks an unused member slot and becomes null. Every used
						// slot is wrapped in a new OutGame.Card.
						if( p.members[ m ].card.card_id == 0 )
						{
							deck.team[ i ].card[ m ] = null;
						}
						else
						{
							OutGame.Card card = new OutGame.Card( p.members[ m ].card );
							deck.team[ i ].card[ m ] = card;
						}
					}
					deck.team[ i ].tank = new OutGame.Tank( p.Tank );

					// Only the local player's team is passed to the result data, as a one-element
					// array.
					if( _decidePlayerIndex[i] == MyActorIndex )
					{
						Tiger.Common.Data.Instance.ResultData.SetTeamData(new OutGame.Team[] { deck.team[i] });
					}
				}
			}

			return deck;
		}

		/// <summary>
		/// 選択時のエフェクト用デッキ、チーム番号を保持
		/// </summary>
		/// <param name="deck">デッキ番号</param>
		/// <param name="team">チーム番号</param>
		public void SelectMultiTeamId( int deck, int team )
		{
			SelectedDeckId = deck;
			SelectedTeamId = team;
		}

		/// <summary>
		/// 乱数シードの設定
		/// </summary>
		public void SetUpSeed( long seed )
		{
			BattleSeed = seed;
		}

		/// <summary>
		/// 抽選確定後にデータコピー
		/// </summary>
		public void CopyDecideMatchingData()
		{
			// Snapshot taken once the match is decided, so later edits to _playerList no longer
			// change online lookups. The copy is shallow, so the LobbyPlayer objects stay shared.
			// Array.Copy needs _decidePlayerIndex to be at least as long as the live index.
			_decidePlayerList = new Dictionary<int, LobbyPlayer>(_playerList);
			System.Array.Copy( _deckPlayerIndex, _decidePlayerIndex, _deckPlayerIndex.Length );
		}
	}

}
