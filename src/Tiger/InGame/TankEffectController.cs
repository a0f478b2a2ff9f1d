/*
 * Pools RuntimeEffectEmitter objects for one tank's particle and sound effects. Play takes an
 * emitter from standbyPool and moves it to activeEmitters if it starts; otherwise it returns the
 * emitter to the pool. The Stop variants and Refresh release stopped or finished emitters back to
 * standby. Looping effects are also recorded in PlayParticleLog, and its saved copy lets
 * StopLeaveLog stop everything and PlayFromLog later restart the looped effects. When a team is
 * set, UpdateFollowOnMap shifts a playing effect by that team's map scroll.
 */
using System.Collections.Generic;
using DBaccessor;
using Tiger.Common;
using UnityEngine;

namespace Tiger.InGame
{
    public class TankEffectController
    {
        /// <summary>
        /// The initial standby size when no count is given; half of it is also the growth step, so
        /// 20 gives 10.
        /// </summary>
        public const uint DefaultPoolCount = 20;


        /// <summary>
        /// プールの待機状態のエミッター
        /// </summary>
        private Queue<RuntimeEffectEmitter> standbyPool;
        /// <summary>
        /// 現在使用中のエミッター
        /// </summary>
        private List<RuntimeEffectEmitter> activeEmitters;
        /// <summary>
        /// リスタートした時にエフェクトを引継ぐためのログ
        /// </summary>
        private PlayParticleLog playParticleLog;

        /// <summary>
        /// プールの初期化時確保数
        /// </summary>
        private uint firstPoolCount;
        /// <summary>
        /// 誰のためのエフェクト再生か
        /// </summary>
        private TeamID teamId = TeamID.Nil;


        public TankEffectController(TeamID teamId, uint initializePoolCount = DefaultPoolCount)
        {
            this.teamId = teamId;

            // プールの初期化
            this.firstPoolCount = initializePoolCount;
            // Both collections start with the initial count as their capacity; PopEmitter grows
            // the pool later.
            this.standbyPool = new Queue<RuntimeEffectEmitter>((int)this.firstPoolCount);
            this.activeEmitters = new List<RuntimeEffectEmitter>((int)this.firstPoolCount);

            this.playParticleLog = new PlayParticleLog();

            // Fills the standby queue with initializePoolCount emitters before any Play, for
            // example 20 by default.
            AddToPool(initializePoolCount);
        }


        //----------------------------------------------------------------------
        // 公開メソッド
        //----------------------------------------------------------------------
        /// <summary>
        /// スクロールに合わせてエフェクトを動かす
        /// </summary>
        public void UpdateFollowOnMap(Effect effect)
        {
            // Effects that are not playing stay where they are.
            if (!effect.IsPlaying())
            {
                return;
            }

            // A Nil team has no map to follow, so the effect is not moved.
            if (teamId != TeamID.Nil)
            {
                if (null == BattleManager.Instance)
                {
                    return;
                }

                var map = BattleManager.Instance.Views.GetMap(teamId);
                if (null != map)
                {
                    // Adds the map's movement for this frame's deltaTime, so the effect moves
                    // along with the scrolling map.
                    var distance = map.CalculateMoveForce(Time.deltaTime);
                    effect.transform.position += distance;
                }
            }
        }

        /// <summary>
        /// プレファブUIDを指定して再生。常に最初に巻き戻して再生
        /// 
        /// 座標を指定する場合は、直交する座標平面で指定の方向からの回転も含む。
        /// 種類によって挙動がちがう。
        /// </summary>
        public void Play(uint particleUid, uint seUid, bool isUseSeFilter, Transform attachTo, RuntimeEffectEmitter.ParticleUpdate particleUpdate = null)
        {
            // PopEmitter returns a standby emitter and tops the pool up when it runs dry. The
            // emitter joins activeEmitters only if Play reports that it started; otherwise it goes
            // straight back to standby.
            var emitter = PopEmitter();
            if (emitter.Play(particleUid, seUid, isUseSeFilter, attachTo, particleUpdate))
            {
                activeEmitters.Add(emitter);

                // Logged with a zero position because the effect follows attachTo; AddLog keeps
                // only looping effects.
                playParticleLog.AddLog(particleUid, seUid, attachTo, Vector3.zero, particleUpdate);
            }
            else
            {
                PushEmitter(emitter);
            }
        }

        /// <summary>
        /// プレファブUIDを指定して再生。常に最初に巻き戻して再生
        /// 
        /// 座標を指定する場合は、直交する座標平面で指定の方向からの回転も含む。
        /// 種類によって挙動がちがう。
        /// </summary>
        public void Play(uint particleUid, uint seUid, bool isUseSeFilter, Vector3 position, RuntimeEffectEmitter.ParticleUpdate particleUpdate = null)
        {
            var emitter = PopEmitter();
            if (emitter.Play(particleUid, seUid, isUseSeFilter, position, particleUpdate))
            {
                activeEmitters.Add(emitter);

                // Logged with a null attachTo, which tells PlayFromLog to replay the effect at the
                // stored position.
                playParticleLog.AddLog(particleUid, seUid, null, position, particleUpdate);
            }
            else
            {
                PushEmitter(emitter);
            }

        }

        public void Stop(uint particleUid, Transform attachTo)
        {
            RuntimeEffectEmitter emitter = null;
            // Walks backwards so that RemoveAt(idx) does not shift emitters that have not been
            // visited yet.
            for (var idx = this.activeEmitters.Count - 1; 0 <= idx; idx--)
            {
                emitter = this.activeEmitters[idx];

                // Only live emitters of this particle uid on this transform are stopped; all
                // others stay active.
                if (!CanStop(emitter, particleUid, attachTo))
                {
                    continue;
                }

                emitter.Stop();
                emitter.Release();
                this.standbyPool.Enqueue(emitter);
                this.activeEmitters.RemoveAt(idx);
            }

            // The log is keyed only by particle uid, so stopping the copy on one transform removes
            // the log entry for every transform.
            playParticleLog.RemoveLog(particleUid);
        }

        /// <summary>
        /// 指定したエフェクトをすべて止める
        /// </summary>
        public void Stop(uint particleUid)
        {
            RuntimeEffectEmitter emitter = null;
            for (var idx = this.activeEmitters.Count - 1; 0 <= idx; idx--)
            {
                emitter = this.activeEmitters[idx];

                if (!CanStop(emitter, particleUid))
                {
                    continue;
                }

                emitter.Stop();
                emitter.Release();
                this.standbyPool.Enqueue(emitter);
                this.activeEmitters.RemoveAt(idx);
            }

            playParticleLog.RemoveLog(particleUid);
        }

        /// <summary>
        /// 再生しているエフェクトをすべて止める
        /// </summary>
        public void Stop()
        {
            // Clears the live log as well but leaves the saved log untouched, so a later
            // PlayFromLog still replays the last snapshot.
            StopAndRelease();
            playParticleLog.AllRemoveLog();
        }

        /// <summary>
        /// ログをのこして全停止
        /// </summary>
        public void StopLeaveLog()
        {
            StopAndRelease();
            // The live log still lists the looping effects here, so the snapshot keeps them for
            // PlayFromLog.
            playParticleLog.SaveParticleLog();
        }

        /// <summary>
        /// ログを使って再生
        /// </summary>
        public void PlayFromLog()
        {
            // Clearing the live log first lets each replayed Play log itself afresh, since AddLog
            // skips uids that are already present.
            playParticleLog.AllRemoveLog();

            var saveParticle = playParticleLog.SaveLog;
            // SaveLog stays null until SaveParticleLog has run once, so there is nothing to replay
            // yet.
            if (null == saveParticle)
            {
                return;
            }

            //セーブしたポイントのパーティクル
            foreach (KeyValuePair<uint, PlayParticleLog.ParticleParam> particle in saveParticle)
            {
                if (particle.Value._attachTo != null)
                {
                    // Replays pass isUseSeFilter false whatever the original call passed, because
                    // the log does not store that flag.
                    Play(particle.Key, particle.Value._seUid, false, particle.Value._attachTo, particle.Value._callback);
                }
                else
                {
                    Play(particle.Key, particle.Value._seUid, false, particle.Value._position, particle.Value._callback);
                }
            }
            // Takes a new snapshot so the saved log matches what was just replayed and logged.
            playParticleLog.SaveParticleLog();
        }

        /// <summary>
        /// ポーズ
        /// </summary>
        public void Pause()
        {
            for (var idx = 0; idx < this.activeEmitters.Count; idx++)
            {
                this.activeEmitters[idx].Pause();
            }
        }

        /// <summary>
        /// 再開
        /// </summary>
        public void Resume()
        {
            for (var idx = 0; idx < this.activeEmitters.Count; idx++)
            {
                this.activeEmitters[idx].Resume();
            }
        }

        /// <summary>
        /// エミッターなどをリセットする
        /// </summary>
        public void Release()
        {
            for (var idx = 0; idx < this.activeEmitters.Count; idx++)
            {
                // Resets the active emitters but leaves them in activeEmitters, and standbyPool is
                // not touched.
                this.activeEmitters[idx].Release();
            }
        }

        /// <summary>
        /// プールに本数追加
        /// </summary>
        private void AddToPool(uint addCount)
        {
            for (var idx = 0; idx < addCount; ++idx)
            {
                this.standbyPool.Enqueue(new RuntimeEffectEmitter());
            }
        }

        /// <summary>
        /// エミッターをプールに戻す
        /// </summary>
        private void PushEmitter(RuntimeEffectEmitter emitter)
        {
            // A null emitter is never enqueued.
            if (null == emitter)
            {
                return;
            }

            this.standbyPool.Enqueue(emitter);
        }

        /// <summary>
        /// 利用可能なエミッターを取得する
        /// </summary>
        private RuntimeEffectEmitter PopEmitter()
        {
            // Refresh runs first so finished emitters go back to standby and are reused before the
            // pool grows.
            Refresh();

            RuntimeEffectEmitter emitter = null;
            if (0 < this.standbyPool.Count)
            {
                emitter = this.standbyPool.Dequeue();
            }

            // The pool grows when the dequeue leaves the queue empty, so the next call finds at
            // least one emitter. For example, firstPoolCount 20 adds 10, and a count of 1 still
            // adds 1 through Mathf.Max.
            if (0 >= this.standbyPool.Count)
            {
                // プールを追加
                // 1回の追加は、初期化時に確保した個数の半分
                var addCount = (uint)Mathf.Max(1, (int)this.firstPoolCount / 2);
                AddToPool(addCount);
            }

            return emitter;
        }

        /// <summary>
        /// 現在の状態を更新する
        /// </summary>
        private void Refresh()
        {
            // Walks backwards so RemoveAt does not skip entries; emitters whose IsAlive is false
            // are released and queued again.
            var length = this.activeEmitters.Count;
            for (var idx = (length - 1); 0 <= idx; idx--)
            {
                if (this.activeEmitters[idx].IsAlive())
                {
                    continue;
                }

                this.activeEmitters[idx].Release();
                this.standbyPool.Enqueue(this.activeEmitters[idx]);
                this.activeEmitters.RemoveAt(idx);
            }
        }

        /// <summary>
        /// 生きてるエミッターから検索して停止
        /// </summary>
        private void Stop(List<RuntimeEffectEmitter> matches)
        {
            for (var idx = 0; idx < matches.Count; idx++)
            {
                matches[idx].Stop();
                this.activeEmitters[idx].Release();
                this.standbyPool.Enqueue(this.activeEmitters[idx]);
                this.activeEmitters.RemoveAt(idx);
            }
        }

        /// <summary>
        /// Unlike Stop(uint), this leaves the play log untouched.
        /// </summary>
        private void StopByUid(uint particleUid)
        {
            RuntimeEffectEmitter emitter = null;
            for (var idx = this.activeEmitters.Count - 1; 0 <= idx; --idx)
            {
                emitter = this.activeEmitters[idx];

                if (!emitter.IsAlive()
                    || !emitter.IsEqual(particleUid))
                {
                    continue;
                }

                emitter.Stop();
                emitter.Release();
                this.standbyPool.Enqueue(emitter);
                this.activeEmitters.RemoveAt(idx);
            }
        }
        
        /// <summary>
        /// 再生しているエフェクトをすべて止めてプールに戻す
        /// </summary>
        private void StopAndRelease()
        {
            // Stops every active emitter regardless of uid; the public callers decide what happens
            // to the logs.
            for (var idx = this.activeEmitters.Count - 1; 0 <= idx; --idx)
            {
                this.activeEmitters[idx].Stop();
                this.activeEmitters[idx].Release();
                this.standbyPool.Enqueue(this.activeEmitters[idx]);
                this.activeEmitters.RemoveAt(idx);
            }
        }

        /// <summary>
        /// 停止対象のエフェクトか
        /// </summary>
        private bool CanStop(RuntimeEffectEmitter emitter, uint particleUid)
        {
            if (null == emitter)
            {
                return false;
            }

            return emitter.IsAlive() && emitter.IsEqual(particleUid);
        }

        /// <summary>
        /// 停止対象のエフェクトか
        /// </summary>
        private bool CanStop(RuntimeEffectEmitter emitter, uint particleUid, Transform attachTo)
        {
            if (null == emitter)
            {
                return false;
            }

            // Passing attachTo to IsEqual narrows the match to emitters bound to that one
            // transform.
            return emitter.IsAlive() && emitter.IsEqual(particleUid, attachTo);
        }

        /// <summary>
        /// Two dictionaries keyed by particle uid: _particleLog tracks the looping effects that are
        /// playing, and _saveLog is a snapshot copied from it. There is one entry per uid, so a
        /// looping particle on two transforms is recorded once, with the parameters of the first
        /// call.
        /// </summary>
        public class PlayParticleLog
        {
            private Dictionary<uint, ParticleParam> _saveLog;
            private Dictionary<uint, ParticleParam> _particleLog = new Dictionary<uint, ParticleParam>();

            public Dictionary<uint, ParticleParam> SaveLog
            {
                // null until the first SaveParticleLog.
                get { return _saveLog; }
            }

            public PlayParticleLog()
            {
                _particleLog.Clear();
            }

            public void AddLog(uint particleUid, uint seUid, Transform attachTo, Vector3 position, RuntimeEffectEmitter.ParticleUpdate callback)
            {
                // Particles whose loopFlag is 0 in the effect list are skipped, and so are uids
                // that are already logged. A restart therefore brings back only looping effects,
                // and the first logged parameters win.
                if ((0 == DB.Instance.EffectList.get_loopFlag(particleUid))
                    || _particleLog.ContainsKey(particleUid))
                {
                    return; //ループフラグが立っていなかったら処理しない
                }

                ParticleParam param = new ParticleParam();
                param._seUid = seUid;
                param._attachTo = attachTo;
                param._position = position;
                param._callback = callback;
                _particleLog.Add(particleUid, param);
            }

            public void RemoveLog(uint particle)
            {
                _particleLog.Remove(particle);
            }

            public void AllRemoveLog()
            {
                _particleLog.Clear();
            }

            public void SaveParticleLog()
            {
                // A new dictionary that shares the ParticleParam objects with the live log; a
                // later AllRemoveLog does not empty this snapshot.
                _saveLog = new Dictionary<uint, ParticleParam>(_particleLog);
            }

            /// <summary>
            /// attachTo null marks a play at _position; otherwise the effect follows the transform.
            /// </summary>
            public class ParticleParam
            {
                public uint _seUid;
                public Transform _attachTo = null;
                public Vector3 _position = Vector3.zero;
                public RuntimeEffectEmitter.ParticleUpdate _callback = null;
            }

        }
    }
}
