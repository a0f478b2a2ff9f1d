/*
 * Groups the raid-battle UI: boss name, boss status, total damage and remaining rounds. Bind feeds
 * a round-count stream into the round counter. Only one subscription is held at a time, and it is
 * released on Unbind or when the object is destroyed. SetVisible swaps the raid parts against a
 * separate root of system UI, so one side is shown while the other is hidden. FindTarget maps an
 * actor to its status panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Tiger.InGame.UI
{
    /// <summary>バトル中のレイドコントロール</summary>
    public class RaidControl : MonoBehaviour
    {
        /// <summary>ゲージの為のUI設定</summary>
        public struct GaugeUISettings
        {
            public Sprite attributeIcon;    // ゲージ上に表示する属性アイコン
            public string name;             // ゲージ上に表示する名前
        }

        /// <summary>ボスの名前</summary>
        [SerializeField]
        [Tooltip("ボス名")]
        private Text _bossNameField = null;

        /// <summary>総ダメージ</summary>
        [SerializeField]
        [Tooltip("総ダメージ表示")]
        private RaidBossDamaged _damage;

        /// <summary>残りターン数</summary>
        [SerializeField]
        [Tooltip("残りターン数表示")]
        private RaidRoundCount _roundCounter;

        [SerializeField]
        [Tooltip("レイドボスステータス")]
        private RaidBossStatus _raidBossStatus;

        /// <summary>非表示にするコンポーネントが集まっているRectTransform</summary>
        [SerializeField]
        [Tooltip("非表示にするシステムUIルートオブジェクト")]
        private RectTransform _disableUIRoot;
        
        /// <summary>
        /// The current round subscription, or null when unbound.
        /// </summary>
        private IDisposable roundStream;


        public RaidBossDamaged Damage
        {
            get { return _damage; }
        }

        public RaidBossStatus Status
        {
            get { return _raidBossStatus; }
        }

        private void OnDestroy()
        {
            Unbind();
        }

        /// <summary>
        /// With a null publisher or no round counter, the call returns before touching an existing
        /// subscription. Otherwise the old subscription is disposed first, so counts never come
        /// from two streams.
        /// </summary>
        public void Bind(UniRx.IObservable<uint> roundPublisher)
        {
            if (null == roundPublisher)
            {
                return;
            }

            if (null == _roundCounter)
            {
                return;
            }

            if (null != roundStream)
            {
                roundStream.Dispose();
                roundStream = null;
            }

            // AddTo ties the subscription to this component's lifetime, so it ends on destroy even
            // without Unbind.
            roundStream = roundPublisher.Subscribe(_roundCounter.UpdateLeft).AddTo(this);
        }

        public void Unbind()
        {
            if (null != roundStream)
            {
                roundStream.Dispose();
                roundStream = null;
            }
        }

        /// <summary>
        /// Raid parts and the system UI root are always set to opposite states.
        /// </summary>
        public void SetVisible(bool isEnable)
        {
            if (null != _raidBossStatus)
            {
                _raidBossStatus.gameObject.SetActive(isEnable);
            }

            if (null != _damage)
            {
                _damage.gameObject.SetActive(isEnable);
            }

            if (null != _roundCounter)
            {
                _roundCounter.gameObject.SetActive(isEnable);
            }

            if (null != _disableUIRoot)
            {
                _disableUIRoot.gameObject.SetActive(!isEnable);
            }
        }
        
        /// <summary>
        /// Applies the attribute icon to the boss status and the name to the boss name text. The
        /// actor parameter is not read.
        /// </summary>
        public void BindGaugeResource(Actor actor, GaugeUISettings settings)
        {
            if (null != _raidBossStatus)
            {
                _raidBossStatus.SetAttributeIcon(settings.attributeIcon);
            }

            if (null != _bossNameField)
            {
                _bossNameField.text = settings.name;
            }
        }

        /// <summary>
        /// Only the rival team's member at index 0 is the raid boss. Any other actor, and null,
        /// gives null.
        /// </summary>
        public CharacterStatusBase FindTarget(Actor actor)
        {
            if (null == actor)
            {
                return null;
            }

            if (actor.JoinTeam.teamId == TeamID.Rival)
            {
                if (actor.JoinTeam.teamIndex == 0)
                {
                    return _raidBossStatus;
                }
            }

            return null;
        }
    }
}
