/*
 * Drives the Photon lobby connection through state objects owned by LobbyStateMachine, which maps
 * each PhotonLobbyState value to one preallocated state and forwards Update's elapsed time to the
 * brivovio machine. States advance by polling event bits on the owning LobbyStateManager and
 * PhotonNetwork status, then calling Change. The usual path runs from SearchRoom to Connect, then
 * to CreateRoom or JoinRoom, which send requests with RaiseEvent. ExitRoom leaves and disconnects
 * before returning to None, and Error reports the kick reason before moving to ExitRoom.
 */
using System.Collections.Generic;
using UnityEngine;
using brivovio;

namespace Tiger.Photon.State
{
	public class Connect : TBstate<LobbyStateMachine>
	{
		enum PhotonConnectState
		{
			None,
			Connected,
		}
		PhotonConnectState _connectState;

		public override void Enter (LobbyStateMachine entity)
		{
			// The event bits are cleared on entry so bits left from an earlier session cannot
			// satisfy the checks in the Connected phase.
			PhotonNetwork.offlineMode	= false;
			_connectState = PhotonConnectState.None;
			entity.GetManager().ClearEventBit( CAUSE_EVENT.ConnectMaster_Event );
			entity.GetManager().ClearEventBit( CAUSE_EVENT.JoinLobby_Event );
            PhotonManager.Instance.ClearInGameData();
        }

		public override void Execute (LobbyStateMachine entity, float delta_frame)
		{
			switch( _connectState )
			{
			case PhotonConnectState.None:
				// Waits until the old connection has fully closed in both the summary and the
				// detailed state. Returning early keeps the phase at None, so the check repeats on
				// the next update.
				if( PhotonNetwork.connectionState != ConnectionState.Disconnected )
				{
					return;
				}

				if( PhotonNetwork.connectionStateDetailed == ClientState.Disconnecting )
				{
					return;
				}
				// Custom authentication carries the stored auth_key as a parameter of this
				// connection.
				PhotonNetwork.AuthValues = new AuthenticationValues();
				PhotonNetwork.AuthValues.AuthType = CustomAuthenticationType.Custom;
				string authKey = Tiger.Common.Data.Instance.network_data.auth_key;
				PhotonNetwork.AuthValues.AddAuthParameter( "auth_key", authKey );

				// Advances only when ConnectUsingSettings returns true; on false the phase stays
				// None and retries on the next update.
				if( PhotonNetwork.ConnectUsingSettings( "tiger.example" ) )
				{
					_connectState = PhotonConnectState.Connected;
				}
				break;

			case PhotonConnectState.Connected:
				if( !PhotonNetwork.connected )
				{
					return;
				}

				if( !PhotonNetwork.connectedAndReady )
				{
					return;
				}

				// Proceeds on the master-connection event, or on the lobby-join event once the
				// detailed state is JoinedLobby. CreateOrder from the room parameters then chooses
				// creating over joining.
				if( entity.GetManager().IsRaiseEventOccuerd( CAUSE_EVENT.ConnectMaster_Event ) ||
					( entity.GetManager().IsRaiseEventOccuerd( CAUSE_EVENT.JoinLobby_Event ) && PhotonNetwork.connectionStateDetailed == ClientState.JoinedLobby )
					)
				{
					if( LobbyData.Instance.IsCreateRoom() )
					{
						entity.Change( PhotonLobbyState.CRATE_ROOM );
					}
					else
					{
						entity.Change( PhotonLobbyState.JOIN_ROOM );
					}

					_connectState = PhotonConnectState.None;
				}

				break;
			}
		}

		public override void Exit (LobbyStateMachine entity)
		{
		}
		/// <summary>
		/// Each state class returns a distinct integer here, from 0 for None to 10 for ExitRoom.
		/// </summary>
		public override int GetStateType ()
		{
			return 2;
		}
	}

	public class CreateRoom : TBstate<LobbyStateMachine>
	{
		enum CreateState
		{
			None,
			joinLobby,
			joinedLobby,
			Create,
			CreateRaise,
			JoinCheck,
		}
		CreateState _createRoomState;

		public override void Enter (LobbyStateMachine entity)
		{
			_createRoomState = CreateState.None;
		}
		
		public override void Execute (LobbyStateMachine entity, float delta_frame)
		{
			switch( _createRoomState )
			{
			case CreateState.None:
				{
					// None moves straight to joinedLobby, so the create request is issued on the
					// next update.
					_createRoomState = CreateState.joinedLobby;
				}
				break;

			case CreateState.joinedLobby:
				string roomname = LobbyData.Instance.GetRoomData().RoomName;
				PhotonNetwork.autoCleanUpPlayerObjects = false; //シーン遷移時にプレイヤーオブジェクト破棄しない
				RoomOptions roomOptions = new RoomOptions();
				// Cleared before CreateRoom is called so only replies to this request can set
				// these bits.
				entity.GetManager().ClearEventBit( CAUSE_EVENT.CreateRoom_Event );
				entity.GetManager().ClearEventBit( CAUSE_EVENT.CreateRoomFailed_Event );
				// The capacity comes from LobbyData.PHOTON_MEMBER_MAX, cast to the byte that
				// MaxPlayers takes.
				roomOptions.MaxPlayers = (byte)LobbyData.PHOTON_MEMBER_MAX;
				roomOptions.Plugins = new string[ 1 ]{ "CoopRoomPlugin" };
				roomOptions.PlayerTtl = 12000; // Player 12sec timeout
				roomOptions.EmptyRoomTtl = 40000; // Empty Room 40sec timeout
				PhotonNetwork.CreateRoom( roomname, roomOptions, null );
				_createRoomState = CreateState.Create;
				break;

			case CreateState.Create:
				if( entity.GetManager().IsRaiseEventOccuerd( CAUSE_EVENT.CreateRoom_Event ) )
				{
					// The phase moves to CreateRaise before sending, so this request goes out
					// once. Keys 0 to 5 carry the command, auth key, room name, event id, stage id
					// and master server address. JoinRoom and UserCheck send the same event code
					// with other command values and fields.
					_createRoomState = CreateState.CreateRaise;
					Dictionary< byte, object > dict = new Dictionary<byte, object>();
					dict.Add( 0, 100 );		//コマンド
					string authKey = Tiger.Common.Data.Instance.network_data.auth_key;
					dict.Add( 1, authKey );		//認証キー
					dict.Add( 2, LobbyData.Instance.GetRoomData().RoomName );		//ルーム名
					dict.Add( 3, LobbyData.Instance.GetRoomData().event_id );		//イベントID
					dict.Add( 4, LobbyData.Instance.GetRoomData().stage_id );		//ステージID
					dict.Add( 5, LobbyData.Instance.GetRoomData().MasterServerAddress );		//マスターサーバーアドレス
					PhotonNetwork.RaiseEvent( 122, dict, true, RaiseEventOptions.Default );
				}
				break;

			case CreateState.CreateRaise:
				// CreateRaise does nothing, so leaving this state depends on Change being called
				// from outside it.
				break;
			}
		}
		
		public override void Exit (LobbyStateMachine entity)
		{
		}
		public override int GetStateType ()
		{
			return 3;
		}
	}
	public class Error : TBstate<LobbyStateMachine>
	{
		public override void Enter (LobbyStateMachine entity)
		{
			// Passes the stored kick reason to the manager's error callback on entry; the first
			// Execute then moves to ExitRoom.
			PhotonManager.Instance.ErrorCallback( LobbyData.Instance.KickReason );
		}
		
		public override void Execute (LobbyStateMachine entity, float delta_frame)
		{
			entity.Change( PhotonLobbyState.EXITROOM );
		}
		
		public override void Exit (LobbyStateMachine entity)
		{
		}

		public override int GetStateType ()
		{
			return 9;
		}
	}
	public class ExitRoom : TBstate<LobbyStateMachine>
	{
		enum state
		{
			NONE,
			LEAVING,
			DISCONNECTING,
			END,
		}

		state _state;

		public override void Enter (LobbyStateMachine entity)
		{
			//ルーム通信を抜ける
			if( PhotonNetwork.inRoom )
			{
				PhotonNetwork.LeaveRoom( );
				_state = state.LEAVING;
			}
			else if( PhotonNetwork.connected )
			{
				PhotonNetwork.Disconnect();
				_state = state.DISCONNECTING;
			}
			else
			{
				_state = state.END;
			}
		}
		
		public override void Execute (LobbyStateMachine entity, float delta_frame)
		{
			switch( _state )
			{
			case state.LEAVING:
				if( entity.GetManager().IsRaiseEventOccuerd( CAUSE_EVENT.LeftRoom_Event ) )
				{
					// Each event bit is cleared when it is consumed, so it cannot satisfy a later
					// wait.
					entity.GetManager().ClearEventBit( CAUSE_EVENT.LeftRoom_Event );
					if( PhotonNetwork.connected )
					{
						PhotonNetwork.Disconnect();
					}
					_state = state.DISCONNECTING;
				}
				break;
			case state.DISCONNECTING:
				if( entity.GetManager().IsRaiseEventOccuerd( CAUSE_EVENT.DisconnectPhoton_Event ) )
				{
					entity.GetManager().ClearEventBit( CAUSE_EVENT.DisconnectPhoton_Event );
					_state = state.END;
				}
				break;
			case state.END:
				entity.Change( PhotonLobbyState.NONE );
				// Reset after Change so this reused instance idles until Enter picks a new phase.
				_state = state.NONE;
				break;
			}
		}
		
		public override void Exit (LobbyStateMachine entity)
		{
			// Clears manager and in-game data and stops the indicator that OnBattle.Enter started.
			PhotonManager.Instance.ResetData();
            PhotonManager.Instance.ClearInGameData();
			PhotonManager.Instance.StopInGameIndicator();
		}
		public override int GetStateType ()
		{
			return 10;
		}

	}

	public class JoinRoom : TBstate<LobbyStateMachine>
	{
		enum JoinState
		{
			None,
			Join,
			Joining,
			checkPass,
			JoinedRoom,
		}
		JoinState _joinstate;

		public override void Enter (LobbyStateMachine entity)
		{
			// Enter skips None, so the join is issued on the first update.
			_joinstate = JoinState.Join;
		}
		
		public override void Execute (LobbyStateMachine entity, float delta_frame)
		{
			switch( _joinstate )
			{
			case JoinState.Join:
				//ルーム参加してもらう
				string roomname = LobbyData.Instance.GetRoomData().RoomName;
				PhotonNetwork.JoinRoom( roomname );
				_joinstate = JoinState.Joining;
				break;
			case JoinState.Joining:
				if( entity.GetManager().IsRaiseEventOccuerd( CAUSE_EVENT.JoinRoom_Event ) )
				{
					//チェック中にする
					_joinstate = JoinState.checkPass;
					// Sent once after the join event is seen; the state then waits in checkPass.
					Dictionary< byte, object > dict = new Dictionary<byte, object>();
					dict.Add( 0, 300 );		//コマンド
					string authKey = Tiger.Common.Data.Instance.network_data.auth_key;
					dict.Add( 1, authKey );		//認証キー
					dict.Add( 2, LobbyData.Instance.GetRoomData().RoomName );		//ルーム名
					PhotonNetwork.RaiseEvent( 122, dict, true, RaiseEventOptions.Default );
				}
				break;
			case JoinState.checkPass:
				break;
			case JoinState.JoinedRoom:
				break;
			}
		}
		
		public override void Exit (LobbyStateMachine entity)
		{
		}
		public override int GetStateType ()
		{
			return 4;
		}

	}


	public class None : TBstate<LobbyStateMachine>
	{
		public override void Enter (LobbyStateMachine entity)
		{
		}
		
		public override void Execute (LobbyStateMachine entity, float delta_frame)
		{
		}
		
		public override void Exit (LobbyStateMachine entity)
		{
		}
		public override int GetStateType ()
		{
			return 0;
		}

	}
		
	
	public class OnBattle : TBstate<LobbyStateMachine>
	{
		public override void Enter (LobbyStateMachine entity)
		{
			// Prepares the battle; EndRPCBattle in Exit is the matching teardown, and
			// ExitRoom.Exit stops the indicator.
			PhotonManager.Instance.ResetErrorCount();
			PhotonManager.Instance.CreateIngameRPC();
			PhotonManager.Instance.StartInGameIndicator();
		}
		
		public override void Execute (LobbyStateMachine entity, float delta_frame)
		{
		}
		
		public override void Exit (LobbyStateMachine entity)
		{
			PhotonManager.Instance.EndRPCBattle();
		}
		public override int GetStateType ()
		{
			return 7;
		}
	}
	
	public class OnResult : TBstate<LobbyStateMachine>
	{
		public override void Enter (LobbyStateMachine entity)
		{
		}
		
		public override void Execute (LobbyStateMachine entity, float delta_frame)
		{
		}
		
		public override void Exit (LobbyStateMachine entity)
		{
		}
		public override int GetStateType ()
		{
			return 8;
		}
	}	
	
	public class OnRoom : TBstate<LobbyStateMachine>
	{
		public override void Enter (LobbyStateMachine entity)
		{
			PhotonManager.Instance.ResetErrorCount();
		}
		
		public override void Execute (LobbyStateMachine entity, float delta_frame)
		{
		}
		
		public override void Exit (LobbyStateMachine entity)
		{
		}
		public override int GetStateType ()
		{
			return 6;
		}
	}
	
	public class SearchRoom : TBstate<LobbyStateMachine>
	{
		public override void Enter (LobbyStateMachine entity)
		{
		}
		
		public override void Execute (LobbyStateMachine entity, float delta_frame )
		{
			// Both branches change to Connect. When a connection is open, Disconnect lets
			// Connect's None phase, which waits for Disconnected, start a fresh connection.
			if( PhotonNetwork.connected )
			{
				entity.Change( PhotonLobbyState.CONNECT );
				PhotonNetwork.Disconnect();
			}
			else
			{
				entity.Change( PhotonLobbyState.CONNECT );
			}
			// ConnectUsingSettings reads PhotonServerSettings, so the next connection targets the
			// master server address from the room parameters.
			PhotonNetwork.PhotonServerSettings.ServerAddress = LobbyData.Instance.GetRoomData().MasterServerAddress;
		}
		
		public override void Exit (LobbyStateMachine entity)
		{
		}

		public override int GetStateType ()
		{
			return 1;
		}

	}
	public class UserCheck : TBstate<LobbyStateMachine>
	{
		enum CHECK_STATE
		{
			NONE,
			REQUESTING,
			REQUEST_WAIT,
			END,
		}
		CHECK_STATE _state;

		public override void Enter (LobbyStateMachine entity)
		{
			_state = CHECK_STATE.REQUESTING;
		}
		
		public override void Execute (LobbyStateMachine entity, float delta_frame )
		{
			switch( _state )
			{
			case CHECK_STATE.REQUESTING:
				// Sends the deck and team IDs set earlier by LobbyData.SelectMultiTeamId, which
				// therefore must run before this state. The request goes out once, then the state
				// waits in REQUEST_WAIT.
				Dictionary< byte, object > dict = new Dictionary<byte, object>();
				dict.Add( 0, 200 );			//コマンド
				string authKey = Tiger.Common.Data.Instance.network_data.auth_key;
				dict.Add( 1, authKey );			//認証キー
				dict.Add( 2, LobbyData.Instance.GetRoomData().RoomName );			//ルーム名
				dict.Add( 3, LobbyData.Instance.SelectedDeckId );			//デッキID
				dict.Add( 4, LobbyData.Instance.SelectedTeamId );			//チームID
				dict.Add( 5, LobbyData.Instance.GetRoomData().event_id );		//イベントID
                PhotonNetwork.RaiseEvent( 122, dict, true, RaiseEventOptions.Default );
				_state = CHECK_STATE.REQUEST_WAIT;
				break;
			case CHECK_STATE.REQUEST_WAIT:
				break;
			}
		}
		
		public override void Exit (LobbyStateMachine entity)
		{
		}
		public override int GetStateType ()
		{
			return 5;
		}
	}

	public class LobbyStateMachine
	{
		TBstateMachine<LobbyStateMachine >	statemachine;
		LobbyStateManager	_owner;
		/// <summary>
		/// One instance of each state is created with the machine and reused on every Change, so
		/// per-visit data lives in fields that Enter resets.
		/// </summary>
		None		_noneState			= new None();
		SearchRoom	_searchRoomState	= new SearchRoom();
		Connect		_connectState		= new Connect();
		CreateRoom	_createState		= new CreateRoom();
		JoinRoom	_joinState			= new JoinRoom();
		OnRoom		_onroomState		= new OnRoom();
		OnBattle	_onbattleState		= new OnBattle();
		OnResult	_onresultState		= new OnResult();
		UserCheck	_usercheckState		= new UserCheck();
		Error		_errorState			= new Error();
		ExitRoom	_exitroomState		= new ExitRoom();

		public LobbyStateMachine( LobbyStateManager owner )
		{
			_owner			= owner;
			CurrentState	= PhotonLobbyState.NONE;
			statemachine	= new brivovio.TBstateMachine<LobbyStateMachine>( this );
			InitState();
		}

		public PhotonLobbyState CurrentState{ get; private set; }

		void InitState()
		{
			// Every new machine re-runs LobbyData.Initialize, replacing all lobby collections,
			// slot arrays and error data.
			LobbyData.Instance.Initialize();
		}

		public void Update( float elapsedSecond )
		{
			statemachine.Update( elapsedSecond );
		}

		public void Change( PhotonLobbyState nextState )
		{
			switch( nextState )
			{
			case PhotonLobbyState.NONE:			statemachine.ChangeState( _noneState );			break;
			case PhotonLobbyState.SEARCH_ROOM:	statemachine.ChangeState( _searchRoomState );	break;
			case PhotonLobbyState.CONNECT:		statemachine.ChangeState( _connectState );		break;
			case PhotonLobbyState.CRATE_ROOM:	statemachine.ChangeState( _createState );		break;
			case PhotonLobbyState.JOIN_ROOM:	statemachine.ChangeState( _joinState );			break;
			case PhotonLobbyState.ON_ROOM:		statemachine.ChangeState( _onroomState );		break;
			case PhotonLobbyState.ON_BATTLE:	statemachine.ChangeState( _onbattleState );		break;
			case PhotonLobbyState.USER_CHECK:	statemachine.ChangeState( _usercheckState );	break;
			case PhotonLobbyState.ON_RESULT:	statemachine.ChangeState( _onresultState );		break;
			case PhotonLobbyState.ERROR:		statemachine.ChangeState( _errorState );		break;
			case PhotonLobbyState.EXITROOM:		statemachine.ChangeState( _exitroomState );		break;
			}

			// Assigned after the switch, so CurrentState holds the requested value once
			// ChangeState has returned.
			CurrentState = nextState;
		}

		public LobbyStateManager GetManager(){ return _owner; }
	}
}
