/*
 * Buffers matchmaking events that PhotonManager reports, so they can be replayed one at a time
 * later in the order they arrived. Initialize registers this object's On* handlers with
 * PhotonManager and picks the MultiMatchingWindowControl handlers to replay to. Each On* handler
 * adds its event type to a shared order queue and stores its data in a queue or slot for that
 * type. CheckAndDequeueEvent peeks at the oldest type, runs its stored data, and only then removes
 * the type entry. Clear drops everything still pending and resets PhotonManager's handlers, so
 * Initialize must run again before events are recorded.
 */
using System;
using System.Collections.Generic;
using Tiger.Common;
using Tiger.Photon;
using UnityEngine;

namespace Tiger.OutGame
{
	public class MultiMatchingEventRecorder
	{
		/// <summary>
		/// マルチマッチングのモード
		/// </summary>
		public enum MultiMatchingMode
		{
			Nil = 0,

			Host,
			Guest,
		}

		/// <summary>
		/// 保存しているイベントのタイプ
		/// </summary>
		private enum EventType
		{
			Nil = 0,

			Error,
			RoomJoin,
			JoinPlayer,
			LeavePlayer,
			PlayerReady,
			RoomInfo,
			RoomGameSpeed,
			GoBattle,
		}

		/// <summary>
		/// イベントのコールバック
		/// </summary>
		public class EventCallback<VALUE>
		{
			/// <summary>
			/// Handler, player index and payload captured when the event was recorded, so the
			/// replay sees the values as they were then.
			/// </summary>
			private Action<int, VALUE> _action;
			private int _index;
			private VALUE _data;

			public EventCallback(Action<int, VALUE> action, int index, VALUE data)
			{
				_action = action;
				_index = index;
				_data = data;
			}

			/// <summary>
			/// Runs the handler at most once: the first call clears it and returns true, and later
			/// calls return false without doing anything.
			/// </summary>
			public bool Invoke()
			{
				if (_action != null)
				{
					_action.Invoke(_index, _data);
					_action = null;

					return true;
				}

				return false;
			}
		}

		//================================
		// メンバ変数宣言
		//================================
		private MultiMatchingMode _mode;

		// イベントキュー
		private Queue<EventType> _eventQueue;
		/// <summary>
		/// Error codes and error actions are filled and emptied together, so the code and action at
		/// the same position belong together.
		/// </summary>
		private Queue<int> _errorCodeQueue;
		private Queue<Action<int>> _errorQueue;
		/// <summary>
		/// RoomJoin and GoBattle use one slot each instead of a queue, so at most one of each can
		/// be pending.
		/// </summary>
		private PhotonManager.RoomJoinCallBack _roomJoinQueue;
		private Queue<EventCallback<LobbyPlayer>> _joinPlayerQueue;
		private Queue<EventCallback<LobbyPlayer>> _leavePlayerQueue;
		private Queue<EventCallback<bool>> _playerReadyQueue;
		private PhotonManager.GoBattleCallBack _goBattleQueue;
		private Queue<Action<int>> _roomInfoQueue;
		private Queue<Action<int>> _roomGameSpeedQueue;

		// イベント保存用のコールバック
		private Action<int> _errorCallback;
		private PhotonManager.RoomJoinCallBack _roomJoinCallback;
		private Action<int, LobbyPlayer> _joinPlayerCallback;
		private Action<int, LobbyPlayer> _leavePlayerCallback;
		private Action<int, bool> _playerReadyCallback;
		private PhotonManager.GoBattleCallBack _goBattleCallback;
		private Action<int> _roomInfoCallback;
		private Action<int> _roomGameSpeedCallback;

		/// <summary>
		/// Only the latest RoomInfo and game-speed values are kept. Queued actions read them when
		/// replayed, not when recorded.
		/// </summary>
		private int _info = -1;
		private int _gameSpeedInfo = -1;

		private bool _isInitialized = false;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MultiMatchingEventRecorder()
		{
			if (_eventQueue == null)
			{
				_eventQueue = new Queue<EventType>();
			}

			if (_errorCodeQueue == null)
			{
				_errorCodeQueue = new Queue<int>();
			}

			if (_errorQueue == null)
			{
				_errorQueue = new Queue<Action<int>>();
			}

			if (_joinPlayerQueue == null)
			{
				_joinPlayerQueue = new Queue<EventCallback<LobbyPlayer>>();
			}

			if (_leavePlayerQueue == null)
			{
				_leavePlayerQueue = new Queue<EventCallback<LobbyPlayer>>();
			}

			if (_playerReadyQueue == null)
			{
				_playerReadyQueue = new Queue<EventCallback<bool>>();
			}

			if (_roomInfoQueue == null)
			{
				_roomInfoQueue = new Queue<Action<int>>();
			}

			if (_roomGameSpeedQueue == null)
			{
				_roomGameSpeedQueue = new Queue<Action<int>>();
			}
		}

		//================================
		// プロパティ定義
		//================================
		public static MultiMatchingEventRecorder current
		{
			get
			{
				return Data.Instance.MultiEvent;
			}
		}

		public static PhotonManager Manager
		{
			get
			{
				return PhotonManager.Instance;
			}
		}

		public MultiMatchingMode MatchingMode
		{
			get
			{
				return _mode;
			}
		}

		public bool IsInitialized
		{
			get
			{
				return _isInitialized;
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize(MultiMatchingMode mode)
		{
			// Without a PhotonManager instance nothing is set up, and IsInitialized stays false.
			if (Manager == null)
			{
				return;
			}

			// Calling Initialize again first runs Clear, so events still pending from the earlier
			// mode are dropped.
			if (_isInitialized)
			{
				Clear();
			}

			_mode = mode;

			// 各種イベント保存用のコールバックの設定
			_errorCallback = MultiMatchingWindowControl.Callback_Error;
			_roomJoinCallback = MultiMatchingWindowControl.Callback_RoomJoin;
			_joinPlayerCallback = MultiMatchingWindowControl.Callback_JoinPlayer;
			_leavePlayerCallback = MultiMatchingWindowControl.Callback_LeavePlayer;
			_playerReadyCallback = MultiMatchingWindowControl.Callback_PlayerReady;
			_goBattleCallback = MultiMatchingWindowControl.Callback_GoBattle;
			_roomInfoCallback = MultiMatchingWindowControl.Callback_RoomInfo;
			_roomGameSpeedCallback = MultiMatchingWindowControl.Callback_RoomGameSpeed;

			// 各種イベントコールバックの登録
			PhotonManager.Instance.SetRoomJoinSuccess(OnRoomJoin);
			PhotonManager.Instance.SetErrorCallback(OnError);
			PhotonManager.Instance.SetJoinPlayerCallBack(OnJoinPlayer);
			PhotonManager.Instance.SetLeavePlayerCallBack(OnLeavePlayer);
			PhotonManager.Instance.SetPlayerReadyCallback(OnPlayerReady);
			PhotonManager.Instance.SetGobattleCallback(OnGoBattle);
			PhotonManager.Instance.SetRoomInfoCallback(OnRoomInfo);
			PhotonManager.Instance.SetRoomGameSpeedCallback(OnRoomGameSpeed);

			_isInitialized = true;
		}

		/// <summary>
		/// クリア
		/// </summary>
		public void Clear()
		{
			if (Manager == null)
			{
				return;
			}

			if (!_isInitialized)
			{
				return;
			}

			// パラメータのクリア
			_mode = MultiMatchingMode.Nil;

			_errorCallback = null;
			_roomJoinCallback = null;
			_joinPlayerCallback = null;
			_leavePlayerCallback = null;
			_playerReadyCallback = null;
			_goBattleCallback = null;

			_info = -1;
			_roomInfoCallback = null;
			_roomGameSpeedCallback = null;

			_eventQueue.Clear();
			_errorCodeQueue.Clear();
			_errorQueue.Clear();
			_roomJoinQueue = null;
			_joinPlayerQueue.Clear();
			_leavePlayerQueue.Clear();
			_playerReadyQueue.Clear();
			_goBattleQueue = null;
			_roomInfoQueue.Clear();
			_roomGameSpeedQueue.Clear();

			// PhotonManager's own handlers are reset as well, so no more On* calls arrive until
			// Initialize registers them again.
			Manager.ResetCallBackHandler();

			_isInitialized = false;
		}

		/// <summary>
		/// 保存イベントがあるかの確認(あれば実行しdequeue)
		/// </summary>
		public bool CheckAndDequeueEvent()
		{
			EventType evType = EventType.Nil;

			if (PeekType(out evType))
			{
				// The && means the type entry is removed only if its data ran. If DequeueEvent
				// returns false, the type stays at the head and the next call tries the same type
				// again.
				return DequeueEvent(evType) && DequeueType(evType);
			}

			return false;
		}

		/// <summary>
		/// 保存イベントを実行しdequeueする
		/// </summary>
		private bool DequeueEvent(EventType type)
		{
			switch (type)
			{
				case EventType.Error:
					{
						if (_errorQueue != null &&
							_errorQueue.Count > 0 &&
							_errorCodeQueue != null &&
							_errorCodeQueue.Count > 0)
						{
							// Both queues are dequeued together so the code and action stay
							// paired. For example, after OnError(3) and then OnError(7), the first
							// replay passes 3 and the second passes 7.
							var action = _errorQueue.Dequeue();
							var errorCode = _errorCodeQueue.Dequeue();

							action.Invoke(errorCode);
							action = null;

							return true;
						}
					}
					break;
				case EventType.RoomJoin:
					{
						if (_roomJoinQueue != null)
						{
							// The slot is cleared after the run so that OnRoomJoin can record a
							// later join again.
							_roomJoinQueue.Invoke();
							_roomJoinQueue = null;

							return true;
						}
					}
					break;
				case EventType.JoinPlayer:
					{
						if (_joinPlayerQueue != null && _joinPlayerQueue.Count > 0)
						{
							var action = _joinPlayerQueue.Dequeue();
							// The entry is removed from the queue even when Invoke returns false,
							// because its handler was already used.
							return action != null && action.Invoke();
						}
					}
					break;
				case EventType.LeavePlayer:
					{
						if (_leavePlayerQueue != null && _leavePlayerQueue.Count > 0)
						{
							var action = _leavePlayerQueue.Dequeue();
							return action != null && action.Invoke();
						}
					}
					break;
				case EventType.PlayerReady:
					{
						if (_playerReadyQueue != null && _playerReadyQueue.Count > 0)
						{
							var action = _playerReadyQueue.Dequeue();
							return action != null && action.Invoke();
						}
					}
					break;
				case EventType.GoBattle:
					{
						if (_goBattleQueue != null)
						{
							_goBattleQueue.Invoke();
							_goBattleQueue = null;

							return true;
						}
					}
					break;
				case EventType.RoomInfo:
					{
						if (_roomInfoQueue != null && _roomInfoQueue.Count > 0)
						{
							var action = _roomInfoQueue.Dequeue();

							// The action gets the value current at replay time. For example, after
							// OnRoomInfo(1) and then OnRoomInfo(2) with no replay between them,
							// two RoomInfo events are queued and both replay with 2.
							action.Invoke(_info);
							action = null;

							return true;
						}
					}
					break;
				case EventType.RoomGameSpeed:
					{
						if (_roomGameSpeedQueue != null && _roomGameSpeedQueue.Count > 0)
						{
							var action = _roomGameSpeedQueue.Dequeue();

							action.Invoke(_gameSpeedInfo);
							action = null;

							return true;
						}
					}
					break;
				default:
					{
						// 何もしない
					}
					break;
			}

			return false;
		}

		/// <summary>
		/// Queueに保存されているeventのタイプを追加する
		/// </summary>
		private bool EnqueueType(EventType type)
		{
			if (_eventQueue != null)
			{
				_eventQueue.Enqueue(type);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Queueに保存されているeventのタイプをピークで取得する
		/// </summary>
		private bool PeekType(out EventType type)
		{
			// Returns false only when the order queue is empty. Otherwise it reports the head
			// without removing it.
			if (_eventQueue != null &&
				_eventQueue.Count == 0)
			{
				type = EventType.Nil;
				return false;
			}

			type = _eventQueue.Peek();

			return true;
		}

		/// <summary>
		/// Queueに保存されているeventのタイプを取得する(引数の型と一致した場合)
		/// </summary>
		private bool DequeueType(EventType type)
		{
			var count = _eventQueue.Count;

			if (_eventQueue != null &&
				count == 0)
			{
				return false;
			}

			EventType type2 = EventType.Nil;

			// The head is removed only if it matches the type whose data just ran, so the order
			// queue and the data queues stay in step.
			if (PeekType(out type2) && type2 == type)
			{
				type = _eventQueue.Dequeue();

				return true;
			}

			return false;
		}

		/// <summary>
		/// RoomJoinコールバック
		/// </summary>
		private void OnRoomJoin()
		{
			// While a join is still pending, a second join event is ignored rather than queued.
			if (_roomJoinQueue != null)
			{
				return;
			}

			if (_roomJoinCallback == null)
			{
				return;
			}

			// The lambda reads _roomJoinCallback when it is replayed, not when it is stored.
			_roomJoinQueue = () => { _roomJoinCallback(); };

			EnqueueType(EventType.RoomJoin);
		}

		/// <summary>
		/// Errorコールバック
		/// </summary>
		private void OnError(int errorCode)
		{
			if (_errorQueue == null ||
				_errorCodeQueue == null)
			{
				return;
			}

			// Events are ignored until Initialize has set a handler, and again after Clear has
			// removed it.
			if (_errorCallback == null)
			{
				return;
			}

			// The type is added before the data. Both happen within this one call, so a replay
			// never sees the type without its data.
			EnqueueType(EventType.Error);

			_errorCodeQueue.Enqueue(errorCode);
			_errorQueue.Enqueue((code) => { _errorCallback(code); });
		}

		/// <summary>
		/// プレイヤーの参加コールバック
		/// </summary>
		private void OnJoinPlayer(int index, LobbyPlayer anyPlayer)
		{
			if (_joinPlayerQueue == null)
			{
				return;
			}

			if (_joinPlayerCallback == null)
			{
				return;
			}

			// A negative index or a null player is dropped before anything is queued, so no type
			// entry is left without data.
			if (index < 0 || anyPlayer == null)
			{
				return;
			}


			EnqueueType(EventType.JoinPlayer);

			// The current handler is captured in the EventCallback, unlike the error lambda, which
			// reads its field at replay time.
			_joinPlayerQueue.Enqueue(new EventCallback<LobbyPlayer>(_joinPlayerCallback, index, anyPlayer));
		}

		/// <summary>
		/// プレイヤーの退室コールバック
		/// </summary>
		private void OnLeavePlayer(int index, LobbyPlayer anyPlayer)
		{
			if (_leavePlayerQueue == null)
			{
				return;
			}

			if (_leavePlayerCallback == null)
			{
				return;
			}

			if (index < 0 || anyPlayer == null)
			{
				return;
			}

			EnqueueType(EventType.LeavePlayer);

			_leavePlayerQueue.Enqueue(new EventCallback<LobbyPlayer>(_leavePlayerCallback, index, anyPlayer));
		}

		/// <summary>
		/// プレイヤーの準備完了コールバック
		/// </summary>
		private void OnPlayerReady(int index, bool isReady)
		{
			if (_playerReadyQueue == null)
			{
				return;
			}

			if (_playerReadyCallback == null)
			{
				return;
			}

			// Only the index is checked, since the ready flag has no invalid value.
			if (index < 0)
			{
				return;
			}

			EnqueueType(EventType.PlayerReady);

			_playerReadyQueue.Enqueue(new EventCallback<bool>(_playerReadyCallback, index, isReady));
		}

		/// <summary>
		/// GoBattleコールバック
		/// </summary>
		private void OnGoBattle()
		{
			// Like RoomJoin, a second GoBattle event is ignored while one is waiting to be
			// replayed.
			if (_goBattleQueue != null)
			{
				return;
			}

			if (_goBattleCallback == null)
			{
				return;
			}

			_goBattleQueue = () => { _goBattleCallback(); };

			EnqueueType(EventType.GoBattle);
		}

		/// <summary>
		/// RoomInfoコールバック
		/// </summary>
		private void OnRoomInfo(int setting)
		{
			if (_roomInfoQueue == null)
			{
				return;
			}

			if (_roomInfoCallback == null)
			{
				return;
			}

			EnqueueType(EventType.RoomInfo);

			// This overwrites any value still waiting to be replayed, so earlier queued RoomInfo
			// actions will also see this setting.
			_info = setting;

			_roomInfoQueue.Enqueue((info) => { _roomInfoCallback(info); });
		}

		/// <summary>
		/// RoomGameSpeedコールバック
		/// </summary>
		private void OnRoomGameSpeed(int gameSpeedInfo)
		{
			if (_roomGameSpeedQueue == null)
			{
				return;
			}

			if (_roomGameSpeedCallback == null)
			{
				return;
			}

			EnqueueType(EventType.RoomGameSpeed);

			// Like RoomInfo, every queued game-speed action replays with the most recent value
			// received.
			_gameSpeedInfo = gameSpeedInfo;

			_roomGameSpeedQueue.Enqueue((info) => { _roomGameSpeedCallback(info); });
		}
	}
}
