/*
 * Drives one tank's floating HUD: HP gauge, level, attribute icon, an own-team name and, for
 * rivals, buff icons. Instances come from and return to AttachUIPool through GetInstance and
 * Release. SetTarget binds a world transform and a SplitView, then Initialize fills the HUD from
 * the Actor. Each LateUpdate projects the target through the pane's camera into the pane's rect.
 * Damage and heal set flags that Update turns into a fade-in. For own-team tanks, a timer fades
 * the gauge out VISIBLE_TIME seconds after the last hit.
 */
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Tiger.OutGame;
using Tiger.Photon;
using Tiger.InGame;
using Tiger.InGame.UI;
using DBaccessor;

namespace Tiger.InGame.UI
{
    public class TankAttachUI : MonoBehaviour
    {
        [SerializeField]
        private Tiger.InGame.UI.HpGauge _hpGauge;

        [SerializeField]
        private LevelField _level;

        [SerializeField]
        private OutGame.CompositeAnimator _damageAnimation;

        [SerializeField]
        private OutGame.CompositeAnimatorGroup _animator;

        [SerializeField]
        private Button _button;

        [SerializeField]
        private Image _attributeIcon;

        [SerializeField] private Text _nameText;
        
        [SerializeField]
        private BuffImageController _buffImageController;
        
        public HpGauge HpGauge { get { return _hpGauge; } }

        private ParameterView _view;
        private Camera        _camera;

        private Transform _target = null;

        private RectTransform _parent = null; 

        private const float VISIBLE_TIME = 3.0f;

        private float _lastHitTime;

        private bool _startVisible   = false;
        private bool _withShake      = false;
        private bool _startInvisible = false;

        public Button OnTarget { get { return _button; } }

        private bool _fixedName = false;
        private bool _isRival = true;
        
        public static TankAttachUI GetInstance()
        {
            // Returns null when no pool is registered or when every pooled entry is in use.
            AttachUIPool pool = AttachUIPool.Instance;

            if (null == pool)
            {
                return null;
            }

            return pool.TryGetInstance();
        }

        public static void Release(TankAttachUI instance)
        {
            AttachUIPool pool = AttachUIPool.Instance;

            if (null == pool)
            {
                return;
            }

            pool.MightRevoke(instance, true);
        }

        public void Initialize(Actor actor)
        {
            // True only when the team id's numeric value is 1. This flag decides the name text,
            // the buff icons and whether the gauge hides on its own.
            _isRival = 1 == (uint)actor.JoinTeam.teamId;

            if (null != _level)
            {
                _level.SetLevel(actor.CurrentSpec.Core.Lv);
            }

            HpGauge.Initialize(actor);

            _view = GetComponent<ParameterView>();
            // Starting at VISIBLE_TIME leaves the hide timer already expired, so Update neither
            // counts nor fades out until the first hit resets it.
            _lastHitTime = VISIBLE_TIME;

            SetNameText(actor);
            
            InitInvisible();

            if (_isRival)
            {
                _buffImageController.Initialize();
            }
            // Buff icons are initialized and shown only for rival tanks.
            _buffImageController.gameObject.SetActive(_isRival);
            
            transform.localScale = Vector3.one * 1.5f;
        }

        public void SetAttributeSprite(Sprite attribute)
        {
            if (null == _attributeIcon)
            {
                return;
            }

            _attributeIcon.sprite = attribute;
        }

        /// <summary>
        /// 非表示初期化
        /// </summary>
        public void InitInvisible()
        {
            // Own-team parts start hidden and appear on the first damage or heal; rival parts keep
            // their current state.
            if (_isRival == false)
            {
                SetActiveChildren(false);
            }
        }

        void LateUpdate()
        {
            SetPosition();
        }

        void Update()
        {
            float delta = Time.deltaTime;

            // Flags set by OnDamage and OnHeal are consumed here once, so several hits in one
            // frame produce a single fade-in.
            if (_startVisible == true)
            {
                SetVisibleGauge(true, _withShake);

                _startVisible = false;
                _withShake    = false;
            }

            if (_isRival == false && _lastHitTime < VISIBLE_TIME)
            {
                _lastHitTime += delta;

                // Example: after a hit resets the timer to 0, frames of 1/60 s bring it to 3.0
                // after about 180 frames. The flag is then set once, and the fade-out below runs
                // in that same frame.
                _startInvisible = _lastHitTime >= VISIBLE_TIME;
            }

            if (_startInvisible == true)
            {
                SetVisibleGauge(false);

                _startInvisible = false;
            }
        }

        private void SetPosition()
        {
            if (_camera == null || _view == null)
            {
                return;
            }

            Vector2 resolution = new Vector2(Screen.width, Screen.height);

            // A camera that renders into a split texture projects into that texture's pixel size,
            // so that size replaces the screen size.
            if (null != _camera.targetTexture)
            {
                resolution.x = _camera.targetTexture.width;
                resolution.y = _camera.targetTexture.height;
            }

            Transform target = (_target == null) ? transform : _target;

            // The Vector2 result widens to a Vector3 with z 0, so the HUD's local z is always 0.
            Vector3 screenPos = RectTransformUtility.WorldToScreenPoint(_camera , target.position);

            Vector2 pos = new Vector2(screenPos.x / resolution.x, screenPos.y / resolution.y);

            if (null != _parent)
            {
                //アンカー位置を採取
                Vector2 pivot = _parent.pivot;

                // Maps the 0–1 position into parent units around the pivot: a width of 960, a
                // pivot of 0.5 and a pos.x of 0.75 give x 240. Without a parent, raw pixel
                // coordinates become the local position.
                screenPos.x = _parent.rect.width * (pos.x - pivot.x);
                screenPos.y = _parent.rect.height * (pos.y - pivot.y);
            }

            // _view is taken from this GameObject in Initialize, so this moves the HUD itself;
            // before Initialize the method returns early.
            _view.transform.localPosition = screenPos;
        }

        public void SetTarget(Transform target,SplitView view, Actor actor)
        {
            _target = target;

            if (null == view)
            {
                _camera = null;
                _parent = null;
            }
            else
            {
                _camera = view.Camera;
                _parent = view.RectTransform;
            }

            // With a null view the HUD is detached to the scene root, and SetPosition stops moving
            // it because no camera is set.
            transform.SetParent(_parent);

            Initialize(actor);
        }

        public void OnDamage(int hp, int maxHp)
        {
            HpGauge.SetHpRate(hp, maxHp);

            // Damage asks for a shake along with the fade-in, while heal asks for none; both
            // restart the hide timer.
            SetVisibleFlag(true);
            ResetTimer();
        }

        public void OnHeal(int hp, int maxHp)
        {
            HpGauge.SetHpRate(hp, maxHp);

            SetVisibleFlag(false);
            ResetTimer();
        }

        public void AddStatusEffect(uint actionUid)
        {
            if(_buffImageController != null) _buffImageController.AddActionDefUid(actionUid);
        }
        
        public void RemoveStatusEffect(uint actionUid)
        {
            if (_buffImageController != null) _buffImageController.RemoveActionDefUid(actionUid);
        }

        public void ClearStatusEffect()
        {
            if (_buffImageController != null)
            {
                 _buffImageController.Initialize();
                 _buffImageController.IconUpdate();
            }
        }

        private void SetVisibleFlag(bool withShake)
        {
            _startVisible = true;
            _withShake = withShake;
        }

        private void ResetTimer()
        {
            _lastHitTime = 0.0f;
        }

        public void SetVisibleGauge(bool isVisible, bool withShake = false)
        {
            //非表示になっている場合は、描画状態を元に戻す
            if (false == _hpGauge.gameObject.activeSelf)
            {
                SetActiveChildren(true);
            }

            if (isVisible == true)
            {
                _animator.FadeIn(false);
            }
            else
            {
                _animator.FadeOut();
            }

            if (withShake == true)
            {
                _damageAnimation.Replay();
            }
        }

        public void SetVisible(bool isVisible)
        {
            SetActiveChildren(isVisible);
            if (!_isRival && _nameText != null) _nameText.gameObject.SetActive(isVisible);
        }

        public void ResetGauge()
        {
            _hpGauge.ResetGauge();

            // After the reset, a rival gauge fades in and an own-team gauge fades out.
            SetVisibleGauge(_isRival);
        }

        private void SetActiveChildren(bool active)
        {
            if (null != _hpGauge)
            {
                _hpGauge.SetActive(active);
            }

            if (null != _level)
            {
                _level.gameObject.SetActive(active);
            }

            if (null != _attributeIcon)
            {
                _attributeIcon.gameObject.SetActive(active);
            }
        }

        private void SetNameText(Actor actor)
        {
            if (null == _nameText)
            {
                return;
            }

            if (actor.JoinTeam.teamId != TeamID.Own)
            {
                _nameText.gameObject.SetActive(false);
                return;
            }

            _nameText.gameObject.SetActive(true);

            // Once a name has been written, it is kept for later Initialize calls on this
            // instance, including reuse from the pool.
            if (_fixedName)
            {
                return;
            }

            string name = string.Empty;

            // In multiplayer the name comes from the lobby by team index; otherwise it comes from
            // the commander's character record through the message table.
            if (Tiger.Common.GameStatus.IsMulti)
            {
                name = Tiger.Photon.LobbyData.Instance.GetActorName(actor.JoinTeam.teamIndex);
            }
            else
            {
                uint uId = actor.CommanderUid;

                // A zero uid or message id returns without setting _fixedName, so the current text
                // stays and the next Initialize tries again.
                if (uId == 0)
                {
                    return;
                }

                uint msgID = DB.Instance.CharacterInfo.get_name(uId);

                if (msgID == 0)
                {
                    return;
                }

                name = Message.MessageManager.Instance.GetMessage(msgID);
            }

            _nameText.text = name;
            _fixedName = true;
        }
    }
}
