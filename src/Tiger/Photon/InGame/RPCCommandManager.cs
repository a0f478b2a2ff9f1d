/*
 * Client side of the battle command protocol. SendRpcCommand posts a command either to the local
 * offline server or as a Photon event. PhotonPeerRaiseEvent takes an incoming frame [serial, turn,
 * commands], decodes it into RPCCommandData and stores it under its serial. The game later fetches
 * one serial's commands with GetRPCCommandQueue and runs them through QueExecute, which passes
 * each code to the battle, lobby and actor objects. The frame store is guarded by locking its
 * SyncRoot in EndRPCGame, GetRPCCommandQueue and PhotonPeerRaiseEvent.
 */
using Tiger;
using Tiger.Common;
using Tiger.InGame;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using UnityEngine;

namespace Tiger.Photon.InGame
{
    /// <summary>
    /// One command: a numeric code, the sender index (the local server uses -1 for its own
    /// commands) and a positional parameter array whose layout depends on the code.
    /// </summary>
    public class RPCCommandData
    {
        public RPCCommandData(int code, int player_index, object[] data)
        {
            CommandCode = code;
            PlayerIndex = player_index;
            Parameters = data;
        }
        public int CommandCode { get; private set; }
        public int PlayerIndex { get; private set; }
        public object[] Parameters { get; private set; }


        /// <summary>
        /// Replaces the parameter array; the code and the sender stay fixed after construction.
        /// </summary>
        public void UpdateParameters(object[] data)
        {
            Parameters = data;
        }
    }

    public class RPCCommandManager
    {
        /// <summary>
        /// Receives chat stamps as (position, player name, stamp id); while it is null, stamps are
        /// ignored.
        /// </summary>
        private Action<int, string, uint> _chatCallback;

        /// <summary>
        /// Created by OfflineInitialize, and needed by SendRpcCommand whenever
        /// PhotonNetwork.offlineMode is true.
        /// </summary>
        private OfflineLocalServer mOfflineServer;

        /// <summary>
        /// Decoded frames keyed by serial number; a serial that is already stored is ignored when
        /// it arrives again.
        /// </summary>
        private Dictionary<long, List<RPCCommandData>> _commandDataList = new Dictionary<long, List<RPCCommandData>>();
        public RPCCommandManager()
        {
        }

        /// <summary>
        /// Serial of the last frame that PhotonPeerRaiseEvent stored, or 0 before any frame.
        /// </summary>
        public long LastSerialNo
        {
            get { return _last_serial_num; }
        }
        /// <summary>
        /// Turn number from the header of the last new frame received.
        /// </summary>
        public long Last_Rcv_Turn
        {
            get { return _last_receive_turn_count; }
        }
        private long _last_serial_num = 0;
        private long _last_receive_turn_count = 0;

        public void Initialize()
        {
            _commandDataList.Clear();
        }
        /// <summary>
        /// Creates the offline server only once, which also registers local player 0 and starts its
        /// thread. Then it switches Photon to offline mode so that SendRpcCommand routes locally.
        /// </summary>
        public void OfflineInitialize()
        {
            if (mOfflineServer == null)
            {
                mOfflineServer = new OfflineLocalServer();
            }
            PhotonNetwork.offlineMode = true;
        }//

        /// <summary>
        /// Empties the frame store under the lock the receive path uses, drops the chat callback
        /// and shuts down any offline server.
        /// </summary>
        public void EndRPCGame()
        {
            lock (((ICollection)_commandDataList).SyncRoot)
            {
                _commandDataList.Clear();
            }
            _chatCallback = null;
            EndOfflineMode();
        }//

        /// <summary>
        /// Stopping joins the server thread, so this blocks until its current tick ends; offline
        /// mode is switched off even when no server existed.
        /// </summary>
        public void EndOfflineMode()
        {
            if (mOfflineServer != null)
            {
                mOfflineServer.StopOfflineServer();
            }
            mOfflineServer = null;
            PhotonNetwork.offlineMode = false;
        }//

        /// <summary>
        /// Clears the caller's queue, then fills it with one serial's commands in frame order, so
        /// an unknown serial leaves it empty. The stored list is kept, so the same serial can be
        /// read again.
        /// </summary>
        public void GetRPCCommandQueue(long serial, ref Queue<RPCCommandData> que)
        {
            que.Clear();

            lock (((ICollection)_commandDataList).SyncRoot)
            {
                if (_commandDataList.ContainsKey(serial) == true)
                {
                    for (int i = 0; i < _commandDataList[serial].Count; i++)
                    {
                        que.Enqueue(_commandDataList[serial][i]);
                    }
                }
            }//
        }//


        /// <summary>
        /// reliable matters only online; the offline path ignores it. Online, the event carries
        /// only the command code and the parameters, under RPCProtocol keys.
        /// </summary>
        public void SendRpcCommand(int rpccommandcode, bool reliable = false, params object[] parameters)
        {
            if (PhotonNetwork.offlineMode == true)
            {
                mOfflineServer.RaiseEventRPC(rpccommandcode, parameters);
            }
            else
            {
                Dictionary<byte, object> i_content = new Dictionary<byte, object>() {
                    { RPCProtocol.COMMAND_INDEX, rpccommandcode },
                    { RPCProtocol.PARAMETERS, parameters } };

                PhotonNetwork.RaiseEvent(RaiseEventCode.SEND_CLIENT_RPC, i_content, reliable, RaiseEventOptions.Default);
            }
        }//

        /// <summary>
        /// Runs the queued commands in order and leaves the queue empty.
        /// </summary>
        public void QueExecute(Queue<RPCCommandData> queue, BattleManager entity)
        {
            Queue<RPCCommandData> que = queue;
            while (que.Count > 0)
            {
                CommandExecute(que.Dequeue(), entity);
            }
        }//

        /// <summary>
        /// Dispatches one command by its code. Each parameter is unboxed with a direct cast, so
        /// positions and boxed types must match what the sender built exactly. An unknown code does
        /// nothing.
        /// </summary>
        private void CommandExecute(RPCCommandData data, BattleManager entity)
        {
            switch (data.CommandCode)
            {
                case RPCCommandCode.WAVE_START:
                    entity.NetInfo.SetWaveStart(true);
                    break;
                case RPCCommandCode.TURN_END:
                    // The closed turn arrives as a long, which is how CheckEnd builds it.
                    long turn = (long)data.Parameters[0];
                    {
                        entity.NetInfo.SetTurnEnd(turn);
                        entity.ActionProcessor.OnProcessTurnEndCommand();
                    }
                    break;
                case RPCCommandCode.BATTLE_END:
                    entity.NetInfo.SetBattleEnd(true);
                    {
                        PhotonManager.Instance.BattleStateEnd();
                    }
                    break;
                case RPCCommandCode.LOAD_END:
                    {
                        entity.NetInfo.SetLoadEnd(true);
                    }
                    break;
                case RPCCommandCode.CLIENT_CHAT_STAMP:
                    {
                        if (_chatCallback != null)
                        {
                            // The stamp id arrives as a long and is narrowed to uint for the
                            // callback.
                            int posindex = (int)data.Parameters[0];
                            string playerName = (string)data.Parameters[1];
                            long stampUid = (long)data.Parameters[2];
                            _chatCallback(posindex, playerName, (uint)stampUid);
                        }
                    }
                    break;
                case RPCCommandCode.SET_PLAYER_TARGET:
                    int target_uniqid = (int)data.Parameters[1];
                    int target_teamid = (int)data.Parameters[0];
                    Actor tarchar = entity.Info.Team.GetMember((TeamID)target_teamid, (uint)target_uniqid);
                    break;
                case RPCCommandCode.SET_CLEAR_TARGET:
                    break;
                case RPCCommandCode.SET_PLAYER_SKILL:
                    {
                        /*
                            param1				:type
                            param2				:no
                            param3				:team
                            param4				:order time
                            param5				:target uid
                            param6				:1 when guts
                         */
                        int skill_type = (int)data.Parameters[0];
                        int skill_number = (int)data.Parameters[1];
                        int target_unique_id = (int)data.Parameters[4];
                        long order_time = (long)data.Parameters[3];
                        int sender_team = (int)data.Parameters[2];
                        // A guts order goes straight to ReceiveSkillOrder with parameter 1 as the
                        // skill number. Otherwise parameter 1 is read as the sender's team-unique
                        // id, and the order is dropped when no such member exists.
                        bool is_guts = 1 == (int)data.Parameters[5];
                        if (is_guts)
                        {
                            entity.ActionProcessor.ReceiveSkillOrder((TeamID)sender_team, (uint)skill_number, target_unique_id, (uint)skill_type, order_time);
                        }
                        else
                        {
                            Actor sender = entity.Info.Team.FindMemberFromTeamUniqueId((TeamID)sender_team, skill_number);
                            if (sender != null)
                            {
                                entity.ActionProcessor.ReadyAction(sender, (uint)skill_type, order_time, target_unique_id);
                            }
                        }
                    }
                    break;
                case RPCCommandCode.SET_PLAYER_SPECIAL:
                    {
                        /*
                            param1  : special_skill.ID;
                            param2	 : unique_id
                            param3	 : team
                            param4	 : order time
                         */
                        int special_skillid = (int)data.Parameters[0];
                        int this_unique_id = (int)data.Parameters[1];
                        int this_teamid = (int)data.Parameters[2];
                        long order_time = (long)data.Parameters[3];
                        Actor specialActor = entity.Info.Team.GetMember((TeamID)this_teamid, (uint)this_unique_id);
                        if (specialActor != null)
                        {
                            // Specials have no target, so 0 is passed as the target id.
                            entity.ActionProcessor.ReadyAction(specialActor, (uint)special_skillid, order_time, 0);
                        }
                    }
                    break;
                case RPCCommandCode.SET_INPUT_AUTOMODE:
                    {
                        // Expects a PlayerState as an int, which the offline server builds from
                        // the client's bool. This switches only the AI view; SET_SWITCH_AI later
                        // applies the stored state to the actors' AI.
                        int set_auto_mode = (int)data.Parameters[0];
                        LobbyPlayer.PlayerState state = (LobbyPlayer.PlayerState)set_auto_mode;
                        if (LobbyData.Instance.PlayerDataList().ContainsKey(data.PlayerIndex) == true)
                        {
                            LobbyPlayer player = LobbyData.Instance.PlayerDataList()[data.PlayerIndex];
                            player.State = state;
                            for (int j = 0; j < player.MyActors.Count; j++)
                            {
                                ActorFacade.SwitchAIView(player.MyActors[j], player.State == LobbyPlayer.PlayerState.BATTLE_AUTO);
                            }
                        }
                    }
                    break;
                case RPCCommandCode.SET_HOST_CONTINUE:
                    {
                        entity.NetInfo.SetReceiveContinue();
                    }
                    break;
                case RPCCommandCode.CHANGE_AI:
                    {
                        int uniq = (int)data.Parameters[0];
                        TeamID tid = TeamID.Own;
                        Actor actor = entity.Info.Team.GetMember(tid, (uint)uniq);
                        // The member is always looked up on the Own team.
                        ActorFacade.OnDisconnect(actor);
                    }
                    break;
                case RPCCommandCode.SET_HOST_SPSKIP:
                    {
                        // The skip turn arrives as a long; the offline server forwards it without
                        // change.
                        entity.NetInfo.ReceiveSpSkipTurnCount = (long)data.Parameters[0];
                    }
                    break;
                case RPCCommandCode.SET_SWITCH_AI:
                    {
                        if (LobbyData.Instance.PlayerDataList().ContainsKey(data.PlayerIndex) == true)
                        {
                            LobbyPlayer player = LobbyData.Instance.PlayerDataList()[data.PlayerIndex];
                            for (int j = 0; j < player.MyActors.Count; j++)
                            {
                                // Uses the State last set for this player by SET_INPUT_AUTOMODE.
                                ActorFacade.SwitchAI(player.MyActors[j], player.State == LobbyPlayer.PlayerState.BATTLE_AUTO);
                            }
                        }
                    }
                    break;
                case RPCCommandCode.SET_CHANGE_SUB:
                    {
                        // Ignored in multiplayer; otherwise the team and the reserve index are
                        // unboxed with direct casts, and the sortie happens only when that team
                        // has a reserve available.
                        if (GameStatus.IsMulti == true)
                        {
                            return;
                        }
                        TeamID tid = (TeamID)data.Parameters[0];
                        uint index = (uint)data.Parameters[1];
                        var teaminfo = entity.Info.Team;
                        if (teaminfo.IsAvailableReserve(tid) == true)
                        {
                            entity.RequestSortieOfReserve(tid, (int)index);
                        }
                    }
                    break;
                case RPCCommandCode.CLIENT_LOAD_PROGRESS:
                    {
                        {
                            int deckIndex = (int)data.Parameters[0];
                            float percent = (float)data.Parameters[1];
                            // Progress for this client's own deck is skipped; other decks update
                            // the loading indicator and the tips screen.
                            bool isSelf = deckIndex == LobbyData.Instance.MyDeckIndex;
                            if (!isSelf)
                            {
                                LobbyData.Instance.SetPlayerLoadingIndicator(deckIndex, percent);

                                LobbyPlayer player = LobbyData.Instance.GetPlayer(deckIndex);
                                entity.tipsFullScreenControl.SetOtherProgress(player);
                            }
                        }
                        break;
                    }
                default:
                    break;
            }
        }//
        /// <summary>
        /// Decodes a frame [serial (long), turn (long), commands], where each command is [code
        /// (int), sender (int), parameters]. A serial that is already stored is dropped before
        /// anything changes.
        /// </summary>
        public void PhotonPeerRaiseEvent(byte i_eventcode, object i_content, int i_senderid)
        {
            object[] orders = (object[])i_content;

            lock (((ICollection)_commandDataList).SyncRoot)
            {
                long serialno = (long)orders[0];
                if (_commandDataList.ContainsKey(serialno) == true)
                {
                    return;
                }
                // Set before the commands are decoded, so a malformed command array throws after
                // the turn is updated but before any frame is stored.
                _last_receive_turn_count = (long)orders[1];

                object[] commandarray = (object[])orders[2];

                List<RPCCommandData> listarray = new List<RPCCommandData>();
                for (int i = 0; i < commandarray.Length; i++)
                {
                    object[] arryobj = commandarray[i] as object[];
                    int code = (int)arryobj[0];
                    int index = (int)arryobj[1];
                    object[] param = (object[])arryobj[2];
                    RPCCommandData data = new RPCCommandData(code, index, param);
                    listarray.Add(data);
                }
                _commandDataList.Add(serialno, listarray);



                {
                    UnityEngine.Debug.Log(JoinText("[AddFrame][serialNo]", serialno, "[turn]", _last_receive_turn_count));
                }
                // Recorded only after the frame is stored, so LastSerialNo names a serial already
                // present in the store.
                _last_serial_num = serialno;
            }
        }

        /// <summary>
        /// Concatenates each value's text with no separators, and null or empty input gives an
        /// empty string; for example, ("[turn]", 3) gives "[turn]3".
        /// </summary>
        private string JoinText(params object[] values)
        {
            if (values == null || values.Length <= 0)
            {
                return string.Empty;
            }
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < values.Length; i++)
            {
                builder.Append(values[i]);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Replaces any earlier callback; EndRPCGame sets it back to null.
        /// </summary>
        public void SetChatReceiveCallBack(Action<int, string, uint> rcvcallback)
        {
            _chatCallback = rcvcallback;
        }
    }
}
