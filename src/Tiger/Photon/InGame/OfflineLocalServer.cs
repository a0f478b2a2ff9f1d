/*
 * Stands in for the battle server when playing offline. A worker thread ticks at a fixed rate and
 * reads the commands the game posts through RaiseEventRPC. It turns them into numbered frames that
 * it raises back through PhotonManager on SEND_SERVER_RPC. Each tick holds the lock on the receive
 * list, folds client readiness signals into player 0's ready flags, then handles load end, wave
 * start, battle end and turn end in that order, sending a frame for each one that is ready. Player
 * actions wait in a pending list until the turn-end frame carries them, while a fixed set of
 * immediate commands goes out at once in its own frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tiger.Photon.InGame
{
    public class OfflineLocalServer
    {
        /// <summary>
        /// Only BATTLE_START does work; a SYNC tick does nothing, and BATTLE_END makes the loop
        /// exit on the tick after it is entered.
        /// </summary>
        enum SERVER_BATTLE_STATE
        {
            SYNC,
            BATTLE_START,
            BATTLE_END,

        }

        /// <summary>
        /// Process divides 65536 by this to get the tick interval in GetTBFixedTime units: 65536 /
        /// 30 = 2184.53, truncated to 2184.
        /// </summary>
        private const int OFFLINE_BATTLE_FPS = 30;
        /// <summary>
        /// Registers one local player at index 0 as this client, which is the player the readiness
        /// checks read. Every list, counter and the state are set before the thread starts, because
        /// Process uses them at once.
        /// </summary>
        public OfflineLocalServer()
        {

            mCommandDataList = new List<RPCCommandData>();
            mCommandDataList.Clear();

            mReceiveList = new List<RPCCommandData>();
            mReceiveList.Clear();

            {
                LobbyPlayer player = new LobbyPlayer();
                LobbyData.Instance.PlayerDataList().Add(0, player);
                LobbyData.Instance.MyActorIndex = 0;
            }

            _frameLog = new List<object>();
            _frameLog.Clear();

            _frameCount = 0;
            // Turns count from 1; the turn tags in incoming client signals are compared against
            // this value.
            _turnCount = 1;

            _isEnd = false;

            _server_state = SERVER_BATTLE_STATE.BATTLE_START;

            // The thread runs until _isEnd is set, either by StopOfflineServer or by the
            // BATTLE_END state.
            mOfflineLocalThread = new System.Threading.Thread(this.Process);
            mOfflineLocalThread.Start();

        }//
        /// <summary>
        /// Blocks the caller until the current tick finishes and the worker thread returns.
        /// </summary>
        public void StopOfflineServer()
        {
            _isEnd = true;
            mOfflineLocalThread.Join();
        }//

        private brivovio.TBStopWatch mStopwatch;

        /// <summary>
        /// Waits for the next deadline, runs one tick of the state machine, then sets the next
        /// deadline one interval after the tick ends.
        /// </summary>
        private void Process()
        {
            mStopwatch = new brivovio.TBStopWatch();
            mStopwatch.Start();

            float framems = (65536.0f / OFFLINE_BATTLE_FPS);

            // elapsed is the tick interval, so the first tick runs one interval after the
            // stopwatch starts.
            long elapsed = (long)framems;
            long newtime = mStopwatch.GetTBFixedTime() + elapsed;

            long pretime = 0;

            while (!_isEnd)
            {
                // A reading lower than the previous one means the stopwatch went backwards;
                // restart it and re-arm the deadline rather than wait on a stale target.
                if (pretime > mStopwatch.GetTBFixedTime())
                {
                    mStopwatch.ReStart();
                    newtime = mStopwatch.GetTBFixedTime() + elapsed;
                    pretime = mStopwatch.GetTBFixedTime();
                    continue;
                }
                pretime = mStopwatch.GetTBFixedTime();
                // Not due yet: sleep 1 ms and poll again, so ticks are at least elapsed units
                // apart.
                if (newtime > mStopwatch.GetTBFixedTime())
                {
                    System.Threading.Thread.Sleep(1);
                    continue;
                }
                // The whole tick holds the receive-list lock, so RaiseEventRPC waits until the
                // tick ends and nothing is added halfway through a step.
                lock (mReceiveList)
                switch (_server_state)
                {
                    case SERVER_BATTLE_STATE.SYNC:
                        break;
                    case SERVER_BATTLE_STATE.BATTLE_START:
                        {
                            // Load end is handled on every tick, and its result does not stop the
                            // wave and turn steps below.
                            AggregateLoadend();
                            CheckLoadEnd();

                            AggregateSystemCode(RPCCommandCode.CLIENT_WAVE_START, _turnCount);
                            // A wave-start frame ends the tick; CheckStart has cleared the receive
                            // list, so any battle-end or turn-end signal queued alongside it is
                            // dropped.
                            if (CheckStart())
                            {
                                break;
                            }

                            AggregateSystemCode(RPCCommandCode.CLIENT_BATTLE_END, _turnCount);
                            // Battle end is checked before turn end; once its frame is sent, the
                            // state switches and the next tick sets _isEnd.
                            if (CheckBattleEnd())
                            {
                                _server_state = SERVER_BATTLE_STATE.BATTLE_END;
                            }
                            else
                            {
                                // Turn-end signals are folded in before DecomposeReceiveQue, which
                                // leaves only the three turn-tagged signals queued, and before
                                // CheckEnd decides whether to close the turn.
                                AggregateSystemCode(RPCCommandCode.CLIENT_TURN_END, _turnCount);
                                DecomposeReceiveQue();
                                CheckEnd();
                            }
                            break;
                        }
                    case SERVER_BATTLE_STATE.BATTLE_END:
                        {
                            _isEnd = true;
                            break;
                        }
                }
                // Measured from now rather than from the old deadline, so a slow tick pushes every
                // later tick back.
                newtime = mStopwatch.GetTBFixedTime() + elapsed;
                _frameCount++;
            }
            mStopwatch.Stop();
            mStopwatch = null;
        }//


        /// <summary>
        /// Commands posted by the game, shared with RaiseEventRPC and guarded by locking the list
        /// itself.
        /// </summary>
        private List<RPCCommandData> mReceiveList;
        /// <summary>
        /// Player actions waiting for the next turn-end frame; DecomposeReceiveQue fills it and
        /// CheckEnd empties it.
        /// </summary>
        private List<RPCCommandData> mCommandDataList;
        /// <summary>
        /// Every frame built, in order; a frame's serial is its position plus one.
        /// </summary>
        private List<object> _frameLog;

        /// <summary>
        /// Called from the game thread while Process reads and removes from the same list on the
        /// worker thread, both under the list's lock. Index 0 is stamped as the sender.
        /// </summary>
        public void RaiseEventRPC(int Rpccommandcode, object[] parameters)
        {
            lock (mReceiveList)
            {
                mReceiveList.Add(new RPCCommandData(Rpccommandcode, 0, parameters));
            }
        }//

        private long _frameCount;
        private long _turnCount;
        /// <summary>
        /// Loop exit flag, set by StopOfflineServer on another thread or by the BATTLE_END state.
        /// </summary>
        private bool _isEnd;
        private System.Threading.Thread mOfflineLocalThread;
        private SERVER_BATTLE_STATE _server_state;

        /// <summary>
        /// Marks a player ready only for a signal of exactly the current turn; earlier turns are
        /// dropped, later ones stay queued for their turn. Parameters[0] must be a boxed long,
        /// otherwise the unboxing cast throws.
        /// </summary>
        private void AggregateSystemCode(int systemcode, long turn)
        {
            for (int i = 0; i < mReceiveList.Count; i++)
            {
                if (mReceiveList[i].CommandCode != systemcode)
                { continue; }

                long rcvturn = (long)mReceiveList[i].Parameters[0];
                if (rcvturn > turn) { continue; }
                int userindex = mReceiveList[i].PlayerIndex;
                // Only a known player index sets a flag, but entries from unknown senders are
                // still removed below.
                if (rcvturn == turn && LobbyData.Instance.PlayerDataList().ContainsKey(userindex) == true)
                {
                    LobbyData.Instance.PlayerDataList()[userindex].SetReady(systemcode);
                }
            }

            // Removes exactly the entries the loop considered: at turn 3, signals tagged 1 to 3
            // are removed and a signal tagged 4 waits for turn 4.
            mReceiveList.RemoveAll(d => d.CommandCode == systemcode && (long)d.Parameters[0] <= turn);
        }//

        /// <summary>
        /// Sets the load-end flag for each known sender and drops every CLIENT_LOAD_END entry;
        /// unlike the other signals, these carry no turn number.
        /// </summary>
        private void AggregateLoadend()
        {
            for (int i = 0; i < mReceiveList.Count; i++)
            {
                if (mReceiveList[i].CommandCode != RPCCommandCode.CLIENT_LOAD_END)
                { continue; }

                int userindex = mReceiveList[i].PlayerIndex;
                if (LobbyData.Instance.PlayerDataList().ContainsKey(userindex) == true)
                {
                    LobbyData.Instance.PlayerDataList()[userindex].SetReady(RPCCommandCode.CLIENT_LOAD_END);
                }
            }//

            mReceiveList.RemoveAll(d => d.CommandCode == RPCCommandCode.CLIENT_LOAD_END);
        }//

        /// <summary>
        /// Reads the flag of player 0 only; a code outside the four signals gives false.
        /// </summary>
        private bool IsReadeySystemTrigger(int systemcode)
        {
            switch (systemcode)
            {
                case RPCCommandCode.CLIENT_WAVE_START:
                    return LobbyData.Instance.PlayerDataList()[0].StartReady;
                case RPCCommandCode.CLIENT_TURN_END:
                    return LobbyData.Instance.PlayerDataList()[0].EndReady;
                case RPCCommandCode.CLIENT_BATTLE_END:
                    return LobbyData.Instance.PlayerDataList()[0].BattleEndReady;
                case RPCCommandCode.CLIENT_LOAD_END:
                    return LobbyData.Instance.PlayerDataList()[0].LoadEndReady;
            }
            return false;
        }

        /// <summary>
        /// Clears one signal's flag for every registered player; the keys are copied to an array
        /// first, so the loop indexes a snapshot instead of enumerating the key collection.
        /// </summary>
        private void ResetPlayerReady(int rpccode)
        {
            int[] keyarry = new int[LobbyData.Instance.PlayerDataList().Keys.Count];
            LobbyData.Instance.PlayerDataList().Keys.CopyTo(keyarry, 0);
            for (int i = 0; i < keyarry.Length; i++)
            {
                LobbyData.Instance.PlayerDataList()[keyarry[i]].ClearReady(rpccode);
            }
        }


        /// <summary>
        /// Raises one LOAD_END frame per load end received, then clears the flag.
        /// </summary>
        private bool CheckLoadEnd()
        {
            if (IsReadeySystemTrigger(RPCCommandCode.CLIENT_LOAD_END) == false)
            { return false; }

            List<object> commandarray = new List<object>();
            // Commands the server creates carry -1 as their sender index and the current turn as
            // their only parameter.
            RPCCommandData startcommand = new RPCCommandData(RPCCommandCode.LOAD_END, -1, new object[] { _turnCount });
            commandarray.Add(EncodeRPCCommnadObject(startcommand));
            CreateFramePacket(commandarray);

            PhotonManager.Instance.RaiseEvent(RaiseEventCode.SEND_SERVER_RPC, getSendFrameData(), 0);
            // ClearReady keeps the load-end flag; nothing else is pending at this point of a tick.
            LobbyData.Instance.PlayerDataList()[0].ResetReady();

            return true;
        }//
        /// <summary>
        /// Once player 0 is ready, sends WAVE_START, clears the wave-start flag for all players and
        /// discards everything left in the receive list.
        /// </summary>
        private bool CheckStart()
        {
            if (IsReadeySystemTrigger(RPCCommandCode.CLIENT_WAVE_START) == false)
            { return false; }

            List<object> commandarray = new List<object>();
            RPCCommandData startcommand = new RPCCommandData(RPCCommandCode.WAVE_START, -1, new object[] { _turnCount });
            commandarray.Add(EncodeRPCCommnadObject(startcommand));
            CreateFramePacket(commandarray);

            PhotonManager.Instance.RaiseEvent(RaiseEventCode.SEND_SERVER_RPC, getSendFrameData(), 0);
            ResetPlayerReady(RPCCommandCode.CLIENT_WAVE_START);
            mReceiveList.Clear();

            return true;
        }//

        /// <summary>
        /// Sends BATTLE_END once player 0 has signalled it; no flag is cleared here, because the
        /// server stops on the next tick.
        /// </summary>
        private bool CheckBattleEnd()
        {
            if (IsReadeySystemTrigger(RPCCommandCode.CLIENT_BATTLE_END) == false)
            { return false; }

            List<object> commandarray = new List<object>();
            RPCCommandData battleendcommand = new RPCCommandData(RPCCommandCode.BATTLE_END, -1, new object[] { _turnCount });
            commandarray.Add(EncodeRPCCommnadObject(battleendcommand));
            CreateFramePacket(commandarray);

            PhotonManager.Instance.RaiseEvent(RaiseEventCode.SEND_SERVER_RPC, getSendFrameData(), 0);
            mReceiveList.Clear();

            return true;
        }//



        /// <summary>
        /// Packs a command as [code, sender index, parameters], the same positions that
        /// PhotonPeerRaiseEvent unpacks.
        /// </summary>
        private object[] EncodeRPCCommnadObject(RPCCommandData data)
        {
            List<object> ret = new List<object>();
            ret.Add(data.CommandCode);
            ret.Add(data.PlayerIndex);
            ret.Add(data.Parameters);

            return ret.ToArray();
        }//

        /// <summary>
        /// Closes the current turn with one frame that holds TURN_END first and then every deferred
        /// action in arrival order. Example: a SET_PLAYER_SKILL that arrives in turn 2 is deferred,
        /// goes out after TURN_END(2) once the turn end is ready, and the turn becomes 3.
        /// </summary>
        private bool CheckEnd()
        {
            if (IsReadeySystemTrigger(RPCCommandCode.CLIENT_TURN_END) == false)
            { return false; }


            List<object> commandarray = new List<object>();

            RPCCommandData turnendcommand = new RPCCommandData(RPCCommandCode.TURN_END, -1, new object[] { _turnCount });
            commandarray.Add(EncodeRPCCommnadObject(turnendcommand));

            for (int i = 0; i < mCommandDataList.Count; i++)
            {
                commandarray.Add(EncodeRPCCommnadObject(mCommandDataList[i]));
            }

            CreateFramePacket(commandarray);

            PhotonManager.Instance.RaiseEvent(RaiseEventCode.SEND_SERVER_RPC, getSendFrameData(), 0);

            // Advanced only after the frame is built, so the frame header and TURN_END both carry
            // the turn being closed.
            _turnCount++;
            mCommandDataList.Clear();
            ResetPlayerReady(RPCCommandCode.CLIENT_TURN_END);

            return true;
        }//


        /// <summary>
        /// Appends a frame [serial, turn, commands] to the log without sending it. Serials start at
        /// 1 and rise by one per frame; with 4 frames logged, the next is 5. The serial is boxed as
        /// a long because the receiving side unboxes it with a long cast.
        /// </summary>
        private void CreateFramePacket(List<object> commandarray)
        {
            List<object> sendbattledata = new List<object>();
            sendbattledata.Add((long)_frameLog.Count + 1);
            sendbattledata.Add(_turnCount);
            sendbattledata.Add(commandarray.ToArray());
            _frameLog.Add(sendbattledata.ToArray());
        }

        /// <summary>
        /// Callers use this right after CreateFramePacket to get that frame; on an empty log the
        /// index -1 would throw.
        /// </summary>
        private object getSendFrameData()
        {
            return _frameLog[_frameLog.Count - 1];
        }


        /// <summary>
        /// Sorts the received commands. Turn-tagged signals stay queued. A fixed set is forwarded
        /// at once in its own frame, and auto-mode toggles are converted before they are forwarded.
        /// Any other code is deferred to the turn-end frame.
        /// </summary>
        private void DecomposeReceiveQue()
        {
            List<object> sendlocalcmdlist = new List<object>();

            for (int i = 0; i < mReceiveList.Count; i++)
            {
                RPCCommandData data = mReceiveList[i];
                switch (data.CommandCode)
                {
                    case RPCCommandCode.CLIENT_WAVE_START:
                    case RPCCommandCode.CLIENT_TURN_END:
                    case RPCCommandCode.CLIENT_BATTLE_END:
                        break;
                    case RPCCommandCode.CLIENT_LOAD_END:
                    case RPCCommandCode.SET_HOST_CONTINUE:
                    case RPCCommandCode.SET_HOST_SPSKIP:
                    case RPCCommandCode.CLIENT_CHAT_STAMP:
                    case RPCCommandCode.SET_PLAYER_TARGET:
                    case RPCCommandCode.SET_CLEAR_TARGET:
                        sendlocalcmdlist.Add(EncodeRPCCommnadObject(data));
                        break;
                    case RPCCommandCode.SET_INPUT_AUTOMODE:
                        {
                            // The client sends a bool, and the frame carries the matching
                            // PlayerState as an int, which CommandExecute casts back.
                            bool isauto = (bool)data.Parameters[0];
                            LobbyPlayer.PlayerState state = isauto == true ? LobbyPlayer.PlayerState.BATTLE_AUTO : LobbyPlayer.PlayerState.BATTLE_NORMAL;
                            sendlocalcmdlist.Add(EncodeRPCCommnadObject(new RPCCommandData(data.CommandCode, data.PlayerIndex, new object[] { (int)state })));
                            break;
                        }
                    default:
                        // The deferred copy keeps the original sender index and shares the same
                        // parameter array.
                        mCommandDataList.Add(new RPCCommandData(data.CommandCode, data.PlayerIndex, data.Parameters));
                        break;
                }
            }


            // Everything except the three turn-tagged signals has now been handled and is removed;
            // those three may still hold entries for later turns.
            mReceiveList.RemoveAll(d => d.CommandCode != RPCCommandCode.CLIENT_WAVE_START && d.CommandCode != RPCCommandCode.CLIENT_TURN_END && d.CommandCode != RPCCommandCode.CLIENT_BATTLE_END);


            // When nothing needs forwarding, no frame is built, so no serial number is used up.
            if (sendlocalcmdlist.Count > 0)
            {
                CreateFramePacket(sendlocalcmdlist);
                PhotonManager.Instance.RaiseEvent(RaiseEventCode.SEND_SERVER_RPC, getSendFrameData(), 0);
            }
        }//
    }
}
