/*
 * Plays map-level skill effects at one of three locator points on a team's field.
 * MapEffectController owns an effect player created in Awake for its team. It resolves a Location
 * to a locator position and plays at most one effect until Unlock is called.
 * MapEffectControllerHandle is the caller side: it turns an effect definition index into a
 * Location, looks up the team's controller through BattleManager on each call, and plays or stops
 * the effect there.
 */
using UnityEngine;

namespace Tiger.InGame {
    /// <summary>
    /// マップのエフェクト発動座標を制御するクラス
    /// </summary>
    public class MapEffectController : MonoBehaviour {
        /// <summary>
        /// Nil means no map location, and the handle treats it as not a map effect.
        /// </summary>
        public enum Location {
            Nil,
            Forward,
            Back,
            Center,
        }

        [SerializeField]
        [Tooltip("前衛ロケータ")]
        private Transform forwardLocator;   // 前衛
        [SerializeField]
        [Tooltip("後衛ロケータ")]
        private Transform backLocator;      // 後衛
        [SerializeField]
        [Tooltip("中心ロケータ")]
        private Transform centerLocator;    // 戦場中央

        [SerializeField]
        [Tooltip("チームID")]
        private TeamID teamId = TeamID.Nil;

        /// <summary>
        /// Each Play sets the lock and only Unlock clears it, so a second Play before Unlock is
        /// dropped.
        /// </summary>
        private bool   isLock;
        private TankEffectController effector;

        /// <summary>
        /// 必要な処理をさせる
        /// </summary>
        private void Awake() {
            CheckPrerequirement();
            this.isLock = false;
            // Created in Awake so the player exists before other code can call Play, Stop, Pause
            // or Resume.
            this.effector = new TankEffectController(teamId, 1);    // MapID固定
        }

        /// <summary>
        /// Stops every effect still playing when this object is destroyed, then drops the player.
        /// </summary>
        private void OnDestroy() {
            if (null != effector) {
                effector.Stop();
                effector = null;
            }
        }

        /// <summary>
        /// 再生のロックを解除する
        /// </summary>
        public void Unlock() {
            isLock = false;
        }
        public void Play(
            uint particleUid,
            uint seUid,
            bool isUseSeFilter,
            Location locateTo,
            bool followToGround)
        {
            if (isLock) return;

            Transform locator = GetLocator(locateTo);
            // Nil, an unknown value or an unassigned locator plays the effect at the world origin.
            Vector3 pos = (null == locator) ? (Vector3.zero) : (locator.position);
            RuntimeEffectEmitter.ParticleUpdate updateStrategy = null;

            // Without followToGround no update strategy is passed, so the player gets only the
            // starting position.
            if (followToGround) {
                updateStrategy = this.effector.UpdateFollowOnMap;
            }

            effector.Play(particleUid, seUid, isUseSeFilter, pos, updateStrategy);
            isLock = true;
        }

        /// <summary>
        /// エフェクトを停止する
        /// </summary>
        public void Stop(uint particleUid) {
            effector.Stop(particleUid);
        }

        public void Stop() {
            effector.Stop();
        }

        public void Pause() {
            effector.Pause();
        }
        public void Resume() {
            effector.Resume();
        }

        /// <summary>
        /// Returns false when any of the three locators is unassigned.
        /// </summary>
        private bool CheckPrerequirement() {
            bool isOK = true;

            if (null == forwardLocator) {
                isOK = false;
            }
            if (null == backLocator) {
                isOK = false;
            }
            if (null == centerLocator) {
                isOK = false;
            }

            return isOK;
        }

        private Transform GetLocator(Location to) {
            Transform result = null;

            switch (to) {
            case Location.Nil:      result = null; break;
            case Location.Forward:  result = forwardLocator; break;
            case Location.Back:     result = backLocator; break;
            case Location.Center:   result = centerLocator; break;
            default:                result = null; break;
            }

            return result;
        }
    }

    /// <summary>
    /// マップ上のエフェクトコントローラを操作するハンドラ
    /// </summary>
    public class MapEffectControllerHandle {
        public MapEffectControllerHandle(TeamID teamId) {
            this.id = teamId;
        }

        private TeamID id = TeamID.Nil;

        /// <summary>
        /// 指定した座標にスキルエフェクトが存在したら再生する
        /// </summary>
        /// <param name="effectDefIndex">エフェクト定義値</param>
        /// <returns>再生を試みたかどうか</returns>
        public bool MightPlay(
            int effectDefIndex,
            uint particleUid,
            uint seUid,
            bool isUseSeFilter,
            bool followToGround)
        {
            // Indexes for non-map effects give Nil, so the call returns false and does nothing.
            MapEffectController.Location to = GetLocation(effectDefIndex);
            if (MapEffectController.Location.Nil == to) {
                return false;
            }

            // The controller is looked up on each call, so the handle does not hold a reference to
            // it.
            var effector = BattleManager.Instance.Views.GetMapEffector(id);
            if (null != effector) {
                effector.Play(particleUid, seUid, isUseSeFilter, to, followToGround);
            }
            // True means the effect belongs to the map. It is still true when no controller is
            // found or the controller is locked.
            return true;
        }

        /// <summary>
        /// 指定した座標に発動したスキルエフェクトが存在したら停止する
        /// </summary>
        /// <param name="effectDefIndex">エフェクト定義値</param>
        /// <returns>停止を試みたかどうか</returns>
        public bool MightStop(int effectDefIndex, uint particleUid) {
            MapEffectController.Location to = GetLocation(effectDefIndex);
            if (MapEffectController.Location.Nil == to) {
                return false;
            }

            var effector = BattleManager.Instance.Views.GetMapEffector(id);
            if (null != effector) {
                effector.Stop(particleUid);
            }
            return true;
        }

        /// <summary>
        /// 抽象的なエフェクト位置列挙値から具体的な座標の列挙値を生成する
        /// </summary>
        /// <param name="effectDefIndex">エフェクト定義値</param>
        /// <returns>エフェクト発動ロケータ列挙値</returns>
        private MapEffectController.Location GetLocation(int effectDefIndex) {
            // Only the three map entries of the effect definitions map to locations; for example,
            // MapBack gives Back. Every other index gives Nil.
            MapEffectController.Location className = MapEffectController.Location.Nil;

            // マップ上の再生はcsvの末尾に列挙値Effectを２つ用意して記入した
            switch (effectDefIndex) {
            case (int)Sphere.Effect.MapForward: className = MapEffectController.Location.Forward; break;
            case (int)Sphere.Effect.MapBack:    className = MapEffectController.Location.Back; break;
            case (int)Sphere.Effect.MapCenter:  className = MapEffectController.Location.Center; break;
            default:                            className = MapEffectController.Location.Nil; break;
            }

            return className;
        }
    }
}
