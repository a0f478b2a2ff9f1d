/*
 * Chat client that keeps a messaging connection alive and keeps a bounded queue of received
 * messages. A coroutine polls every second and, when the state allows it, checks for maintenance
 * and initializes the messaging service; each failure feeds a retry counter that ends in an alert.
 * Outgoing messages are serialized ChatMessage JSON. Stamps are rate limited per second, and text
 * goes through a word check and a cooldown first. Sent, received and history talks all pass
 * through OnReceiveTalks, which hides blocked senders, records stage invites and trims
 * messageQueue to kQueueMax.
 */
using Jackpot.Messaging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;
using Tiger.OutGame;
using UniRx;
using UnityEngine;

namespace Tiger.EvdevanJackpot
{
    /// <summary>
    /// Serializable so that JsonUtility can turn it into the talk body and back. The sender's
    /// fields travel inside the JSON, while id and dateTime are overwritten from the talk on
    /// receipt.
    /// </summary>
    [Serializable]
    public class ChatMessage
    {
        // KMS側でセットするID
        public long id;

        // 以下はスマホからセットする値
        public string channelName;
        public long playerId;
        public string playerName;
        public string message;
        public uint stampId;
        public string roomName;
        public uint stageId;
        public uint cardId;
        public DateTime dateTime;

        public override string ToString()
        {
            return string.Format("ChatMessage[channelName = {0}, playerId = {1}, playerName = {2}, message = {3}," +
                " stampId = {4}, roomname = {5}, stageId = {6}, dateTime = {7}]",
                channelName, playerId, playerName, message, stampId, roomName, stageId, dateTime);
        }
    }

    public class ChatManager : UnityEngine.MonoBehaviour {

        public static ChatManager Instance
        {
            get
            {
                return _instance;
            }
        }

        //	チャット接続状態
        public enum ConnectState
        {
            Unknown = 0,
            Disconnected = 1, // 未接続。各機能無効。
            Connecting = 2,   // 接続処理中。
            Connected = 3,    // 接続済。各機能有効。
            Requesting = 4,   // 各リクエスト通信処理中。
            Maintenaice = 5,
            Reconnect = 6,   // 再接続
        }

        /// <summary>
        /// Set by the first Awake; later instances destroy their own component and leave it
        /// unchanged.
        /// </summary>
        static ChatManager _instance = null;

        // 選択したチャンネル
        public List<string> mSelectedChannelName = new List<string>();
        public int mHistoryLengthToFetch;
        const int kChatMessageLim = 100;

        float sendMessageTime;

        //	チャット接続状態
        ConnectState connectState;
        /// <summary>
        /// Counts consecutive connection passes. With a limit of 3, two passes connect and fail,
        /// then the third pass shows the alert instead of trying again.
        /// </summary>
        int tryConnectTime;
        const int kTryConnectTimeLim = 3;
        const int kStampSendLimitPerSecond = 3;   // スタンプ送信 (秒間あたりの上限回数)
        /// <summary>
        /// Send times of recent stamps, pruned to the last second by isAbleSendStamp.
        /// </summary>
        private List<System.DateTime> stampSendTime = new List<System.DateTime>();

        public Queue<ChatMessage> messageQueue = new Queue<ChatMessage>();
        /// <summary>
        /// Serves both as the cap on messageQueue and as the number of past talks requested by
        /// _LoadLog.
        /// </summary>
        public int kQueueMax = 50;

        // 多人数クエ参加への招待メッセージ
        public ChatMessage inviteToMultiplay;

        /// <summary>
        /// Set before history from _LoadLog is delivered; while it is true, incoming stage invites
        /// are not stored in inviteToMultiplay.
        /// </summary>
        public bool isProcessMessage = false;

        /// <summary>
        /// Only a maintenance state can be switched to Reconnect, which makes the polling coroutine
        /// try again on its next tick.
        /// </summary>
        public bool RequestReconnect()
        {
            bool result = connectState == ConnectState.Maintenaice;
            if (result)
            {
                connectState = ConnectState.Reconnect;
            }
            return result;
        }

        public bool IsMaintenance()
        {
            return connectState == ConnectState.Maintenaice;
        }

        void Awake()
        {
            // The state is reset before the singleton check, so a duplicate also passes through
            // Unknown before it destroys itself.
            connectState = ConnectState.Unknown;

            if (Instance != null)
            {
                UnityEngine.GameObject.Destroy(this);
                return;
            }

            _instance = this;
            StartCoroutine(_waitParameter());
        }

        /// <summary>
        /// Runs for the life of the component, once per second; it ends only after the retry limit
        /// is hit and the alert is shown.
        /// </summary>
        IEnumerator _waitParameter()
        {
            while (true)
            {
                yield return new WaitForSeconds(1.0f);
                if (connectState == ConnectState.Connected)
                {
                    tryConnectTime = 0;
                }
                if (connectState == ConnectState.Maintenaice)
                {
                    tryConnectTime = 0;
                }
                // A pass starts only when no IsMaintenance or Initialize call is still waiting,
                // since the state stays Connecting until one of the callbacks changes it.
                if (connectState == ConnectState.Unknown || connectState == ConnectState.Disconnected || connectState == ConnectState.Reconnect)
                {
                    // No attempt is counted while any chat setting or the user ID is still empty,
                    // so the counter only advances once login data is present.
                    if (PlayerStatus.current.chatInfo.evdevan_url != string.Empty &&
                        PlayerStatus.current.chatInfo.application_code != string.Empty &&
                        PlayerStatus.current.chatInfo.application_key != string.Empty && 
                        PlayerStatus.current.chatUserInfo.user_id != string.Empty)
                    {
                        if (++tryConnectTime >= kTryConnectTimeLim)
                        {
                            HeaderControl.ShowAlertDialog("チャット初期化エラー", "エラー", "OK", 
                                // タイトルに戻る
                                () => { 
                                    GameControl.GotoScene("Title");
                                }
                            );

                            yield break;
                        }

                        // エンドポイントをセット
                        Config.UseEvdevanVersion = Jackpot.Version.Of("2.1");

                        connectState = ConnectState.Connecting;

                        MessagingService.Instance.IsMaintenance(PlayerStatus.current.chatInfo.evdevan_url, PlayerStatus.current.chatInfo.application_code,
                        (bool result) =>
                        {
                            if (!result)
                            {
                                MessagingService.Instance.Initialize(
                                    PlayerStatus.current.chatInfo.evdevan_url,
                                    PlayerStatus.current.chatInfo.application_code,
                                    PlayerStatus.current.chatUserInfo.user_id,
                                    new SessionKey(PlayerStatus.current.chatUserInfo.token),
                                            // 初期化中
                                            () =>
                                            {
                                                connectState = ConnectState.Connected;

                                    // 受信時の動作
                                    MessagingService.Instance.ReceiveTalksEvent -= OnReceiveTalks;
                                    MessagingService.Instance.ReceiveTalksEvent += OnReceiveTalks;

                                            },
                                            // エラー発生
                                            (Jackpot.Messaging.MessagingError error) =>
                                            {
                                                connectState = ConnectState.Disconnected;
                                            }
                                        );

                            }
                            else
                            {
                                connectState = ConnectState.Maintenaice;
                            }
                        },
                        (Jackpot.Messaging.MessagingError error) =>
                        {
                            connectState = ConnectState.Disconnected;
                        });
                    }
                    continue;
                }
                else
                {
                    continue;
                }
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the queue is empty.
        /// </summary>
        public ChatMessage Dequeue()
        {
            if( messageQueue.Count == 0 )
            {
                return null;
            }

            return messageQueue.Dequeue();
        }

        public void LoadLog()
        {
            StartCoroutine(_LoadLog());
        }

        /// <summary>
        /// Waits one frame at a time until CheckConnect succeeds, then requests up to kQueueMax
        /// past talks for the user's channel. Only the first channel in the result is used.
        /// </summary>
        IEnumerator _LoadLog()
        {
            while (!CheckConnect())
            {
                yield return null;
            }

            // 過去のメッセージを取得します
            Jackpot.Messaging.SendMessageContext.LoadTalks(PlayerStatus.current.chatUserInfo.channel_id, kQueueMax,
                (List<Jackpot.Messaging.Channel> list, bool isFuture) =>
                {
                    if( list.Count == 0 )
                    {
                        return;
                    }

                    var talks = list[0].Talks;
                    if (talks.Count != 0)
                    {
                        isProcessMessage = true;
                        OnReceiveTalks(talks);
                    }
                },
                (Jackpot.Messaging.MessagingError error) =>
                {
                    connectState = ConnectState.Disconnected;
                }
            ).Execute();
        }

        /// <summary>
        /// Sending and history loading both require a live instance, the Connected state and a
        /// non-empty channel ID.
        /// </summary>
        bool CheckConnect()
        {
            if (Instance == null)
            {
                return false;
            }
            if (connectState != ConnectState.Connected)
            {
                return false;
            }
            if (PlayerStatus.current.chatUserInfo.channel_id == string.Empty)
            {
                return false;
            }
            return true;
        }

        public void SendChatMessage(long playerId, string playerName, string message, uint stampId, uint stageId = 0, System.Action<ApiChatCheckword> onError = null)
        {
            StartCoroutine( _sendChatMessage_1(playerId, playerName, message, stampId, stageId, onError));
        }

        /// <summary>
        /// Runs in order: leaving maintenance if needed, checking the connection, checking length,
        /// and checking the stamp or text limit. Any failed check ends the send silently, and only
        /// text rejected by the word check reaches onError.
        /// </summary>
        IEnumerator _sendChatMessage_1(long playerId, string playerName, string message, uint stampId, uint stageId, System.Action<ApiChatCheckword> onError = null)
        {
            if (connectState == ConnectState.Maintenaice)
            {
                // Forcing Reconnect lets the polling coroutine retry; this loop waits until that
                // pass leaves Reconnect and Connecting.
                connectState = ConnectState.Reconnect;
                while (connectState == ConnectState.Reconnect || connectState == ConnectState.Connecting)
                {
                    yield return null;
                }
                if (connectState == ConnectState.Maintenaice)
                {
                    yield break;
                }
            }

            if (!CheckConnect())
            {
                yield break;
            }
            // The maximum length comes from the DB common settings and is compared with the
            // message's character count.
            if (message.Length > DBaccessor.DB.Instance.CommonKeyValue.IntValue(DBaccessor.CSVTable.COMMON_KEY.Defs.MAX_INPUT_MES))
            {
                yield break;
            }
            if (stampId != 0)
            {
                if (!isAbleSendStamp)
                {
                    yield break;
                }
            }
            else
            {
                if (!isAbleSendMessage)
                {
                    yield break;
                }
            }

            var message1 = new ChatMessage
            {
                channelName = PlayerStatus.current.chatUserInfo.channel_id,
                playerId = playerId,
                playerName = playerName,
                message = message,
                stampId = stampId,
                stageId = stageId,
                roomName = string.Empty,
                cardId = PlayerStatus.current.currentDeck.DeckLeader.card[0].card_id,
            };

            var jsonBody = JsonUtility.ToJson(message1);

            // Stamps skip the word check, so the send time is recorded and the stamp goes out at
            // once. Text waits for the server check.
            if( stampId != 0 )
            {
                stampSendTime.Add(System.DateTime.Now);
                SendMessageByKmes(jsonBody);
            }
            else
            {
                StartCoroutine(_sendChatMessage(playerId, playerName, message, stampId, stageId, jsonBody, onError));
            }
        }

        IEnumerator _sendChatMessage(long playerId, string playerName, string message, uint stampId, uint stageId, string jsonBody, System.Action<ApiChatCheckword> onError = null)
        {
            // チャットコメント判定
            yield return ApiControl.ChatCheckword(message, (res) =>
            {
                if (res.ResultCode == Caltenex.WebNetwork.API_RESULT.DEF.OK)
                {
                    // 判定OK.
                    sendMessageTime = Time.time + PlayerStatus.current.chatInfo.wait_time;
                    SendMessageByKmes(jsonBody);
                }
                else
                {
                    // 判定NG.
                    if (onError != null)
                    {
                        onError(res);
                    }
                }
            },
            new int[]
            {
                1,
                2,
                3,
                4,
                0,

            });
        }

        /// <summary>
        /// On success, the posted talk is fed to OnReceiveTalks so the sender sees their own
        /// message without waiting for the receive event.
        /// </summary>
        void SendMessageByKmes(string jsonBody)
        {
            Jackpot.Messaging.SendMessageContext.Talk(PlayerStatus.current.chatUserInfo.channel_id, jsonBody,
                (Jackpot.Messaging.Talk talk) =>
                {
                    List<Jackpot.Messaging.Talk> list = new List<Talk>();
                    list.Add(talk);
                    OnReceiveTalks(list);
                },
                (Jackpot.Messaging.MessagingError error) =>
                {
                    // A maintenance error puts the manager into maintenance, where a later send or
                    // RequestReconnect can trigger a reconnect; any other error makes the poller
                    // start a new connection pass.
                    if( error.Kind == MessagingErrorKind.Maintenance )
                    {
                        connectState = ConnectState.Maintenaice;
                    }
                    else
                    {
                        connectState = ConnectState.Disconnected;
                    }
                }
            ).Execute();
        }

        /// <summary>
        /// Each talk body is parsed as ChatMessage JSON. Bodies that JsonUtility rejects with
        /// ArgumentException are skipped without stopping the loop.
        /// </summary>
        void OnReceiveTalks(List<Jackpot.Messaging.Talk> list)
        {
            foreach( var talk in list )
            {
                var body = talk.Body;
                try
                {
                    var c = JsonUtility.FromJson<ChatMessage>(body);
                    if( c != null )
                    {
                        // 受信メッセージ非表示処理
                        if (PlayerStatus.current.blockListFriend.Select(a => a.friendId).ToList().Any(a => a == c.playerId))
                        {
                            // スタンプ化テキスト化
                            c.message = "（表示されません）";
                            c.stampId = 0;
                            c.stageId = 0;
                        }
                        else
                        {
                            if (c.stageId != 0)
                            {
                                // ステージ招待
                                if (PlayerStatus.current.playerLevel.Value >= DBaccessor.DB.Instance.CommonKeyValue.IntValue(DBaccessor.CSVTable.COMMON_KEY.Defs.MLT_QUEST_LIMIT))
                                {
                                    if (isProcessMessage == false)
                                    {
                                        inviteToMultiplay = c;
                                    }
                                }
                            }
                        }

                        c.dateTime = talk.Created;
                        c.id = talk.Id;

                        // Drops the oldest entries until there is room; with kQueueMax 50 and 50
                        // queued, one is removed and the count is 50 again after the enqueue.
                        while (messageQueue.Count >= kQueueMax)
                        {
                            messageQueue.Dequeue();
                        }
                        messageQueue.Enqueue(c);
                    }
                }
                catch(System.ArgumentException)
                {
                }
            }
        }

        /**
        * スタンプ送信の判定処理
        */
        public bool isAbleSendStamp
        {
            get
            {
                // Keeps only the timestamps within the last second. With 3 stamps still in that
                // window, sending is refused until the oldest one falls out of it.
                var startTime = System.DateTime.Now.AddSeconds(-1);
                var endTime = System.DateTime.Now;

                stampSendTime.RemoveAll(a => a < startTime || a > endTime);

                Debug.Log("stampSendTime.Count = " + stampSendTime.Count);
                return stampSendTime.Count < kStampSendLimitPerSecond;
            }
        }

        /**
        * メッセージ送信の判定処理
        */
        public bool isAbleSendMessage
        {
            get
            {
                // sendMessageTime starts at 0, so text can be sent right away until the first
                // successful check sets a cooldown.
                return Time.time >= sendMessageTime;
            }
        }

        /**
        * メッセージ送信までの時間を返す
        */
        public float sendMessageWaitSecond()
        {
            // The result is zero or negative once sending is allowed again.
            return sendMessageTime - Time.time;
        }
	}
}
