/*
 * Drives an HP gauge whose front fill jumps straight to the current HP ratio, while a back fill
 * lags behind and drains toward it each frame. Initialize reads the actor's hidden-HP and
 * extra-attack flags, and later text and extra-gauge calls depend on those flags. An optional
 * extra gauge fills by its own rate and shows an effect animator only when full. Pause halts the
 * back-fill drain and the animator together.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
    public class HpGauge : MonoBehaviour
    {	
		#region SerializedField

        [SerializeField]
        Image _fillImage;

        [SerializeField]
        Image _baseImage;

        [SerializeField]
        Image _fillBackImage;

        [SerializeField]
        Image _extraFillImage;

        [SerializeField]
        Tiger.OutGame.CompositeAnimator _extraEffectAniamator;

        [SerializeField]
        Text _hpText;

		#endregion //SerializedField


        #region const

        const float MAX_VALUE = 1f;
        const float MIN_VALUE = 0f;

        const float GAUGE_WAIT = 0.1f;
        const float GAUGE_DECREASE = 0.017f;
        #endregion //const

        #region member

        float _currentHpRate;

        float _fillWidthMax;

        /// <summary>
        /// Fill of the lagging back image, kept at or above the front rate while draining; starts
        /// full so the first hit drains from 1.
        /// </summary>
        float _fillBackRate = 1f;

        /// <summary>
        /// Seconds waited since the back fill last caught up or jumped; draining starts only after
        /// GAUGE_WAIT.
        /// </summary>
        float _timeElapsed;

        bool _isHpSecret;

        bool _hasExtraAttack;

        bool _isPause;
        #endregion //member

        public float CurrentHpRate
        {
            get { return _currentHpRate; }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void Initialize(Actor actor)
        {
            _currentHpRate = MAX_VALUE;

			var baseRect = _baseImage.transform.parent as RectTransform;
			if(baseRect != null) {
				_fillWidthMax = baseRect.sizeDelta.x;
			}

            if (actor == null) {
                return;
            }

            _isHpSecret = actor.IsHpSecret;
            _hasExtraAttack = actor.HasExtra;

            // Must follow the flag assignments, since UpdateHpText reads _isHpSecret.
            UpdateHpText(actor.CurrentSpec.Core.HP, actor.CurrentSpec.Core.MaxHP);
        }

        public void ResetGauge()
        {
            if(null == _fillImage) {
                return;
            }
            _currentHpRate = MAX_VALUE;
            _fillBackRate = MAX_VALUE;
            _timeElapsed = 0f;
            SetGaugeFill(_fillImage, MAX_VALUE);
            if(_fillBackImage != null) {
                _fillBackImage.gameObject.SetActive(true);
                SetGaugeFill(_fillBackImage, MAX_VALUE);
            }
        }

        public void ResetExtraGauge()
        {
            if(null == _extraFillImage) {
                return;
            }
            // Without an extra attack the gauge is shown full and gray; otherwise it starts empty
            // and SetExtraGaugeRate fills it.
            if(!_hasExtraAttack) {
                _extraFillImage.color = Color.gray;
                SetGaugeFill(_extraFillImage, MAX_VALUE);
            } else {
                SetGaugeFill(_extraFillImage, MIN_VALUE);
            }
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

		/// <summary>
		/// HPを設定する
		/// </summary>
		/// <param name="hp">Hp.</param>
		/// <param name="maxHp">Max hp.</param>
		public void SetHpRate(int hp, int maxHp)
		{
            // For example, hp 30 and maxHp 120 give 0.25; results outside 0..1 are clamped.
            var hpRate = (float)hp / (float)maxHp;
            _currentHpRate = BattleCalculator.Clamp(hpRate, MIN_VALUE, MAX_VALUE);
            SetGaugeFill(_fillImage, _currentHpRate);

            // FillBack
            if (null != _fillBackImage && _fillBackRate < _currentHpRate) {
                _fillBackRate = _currentHpRate;
                _timeElapsed = 0f;
                SetGaugeFill(_fillBackImage, _fillBackRate);
            }

            UpdateHpText(hp, maxHp);
		}

        public void SetExtraGaugeRate(float rate)
        {
            if(null == _extraFillImage || !_hasExtraAttack) {
                return;
            }
            rate = BattleCalculator.Clamp(rate, MIN_VALUE, MAX_VALUE);
            SetGaugeFill(_extraFillImage, rate);

            if(null != _extraEffectAniamator) {
                // The effect shows only when the clamped rate reaches 1.
                _extraEffectAniamator.gameObject.SetActive(MAX_VALUE <= rate);
            }
        }

        public void Update()
        {
            // While paused, neither the wait timer nor the drain advances.
            if (_isPause) {
                return;
            }

            UpdateFillBack();
        }

        public void Pause(bool isPause)
        {
            _isPause = isPause;

            if (null != _extraEffectAniamator) {
                _extraEffectAniamator.Pause(isPause);
            }
        }

        Color GetColorFromHtmlString(string htmlString)
        {
            Color color;
            // An unparsable string falls back to black.
            if(! ColorUtility.TryParseHtmlString(htmlString, out color)) {
                color = Color.black;
            }
            return color;
        } 

        void AttachColor(Color fillColor, Color baseColor)
        {
            _fillImage.color = fillColor;
            _baseImage.color = baseColor;
        }

        #region private
        void SetGaugeFill(Image image, float rate)
        {
            if(null == image) {
                return;
            }

            image.fillAmount = rate;
        }

        void UpdateFillBack()
        {
            if (null == _fillBackImage) {
                return;
            }

            if (_currentHpRate < _fillBackRate) {
                // After waiting more than 0.1 s, the back drains at half the bar per second. For
                // example, back 0.8 and front 0.5 drain in 0.6 s, then clamp to 0.5 and reset the
                // timer.
                if (GAUGE_WAIT < _timeElapsed) {
                    _fillBackRate -= Time.deltaTime / 2f;
                    if (_fillBackRate <= _currentHpRate) {
                        _fillBackRate = _currentHpRate;
                        _timeElapsed = 0f;
                    }

                    // At zero HP the back image is hidden instead of set to an empty fill;
                    // ResetGauge shows it again.
                    if (MIN_VALUE < _fillBackRate) {
                        SetGaugeFill(_fillBackImage, _fillBackRate);
                    } else {
                        _fillBackImage.gameObject.SetActive(false);
                    }
                } else {
                    _timeElapsed += Time.deltaTime;
                }
            }
        }

        void UpdateHpText(int hp, int maxHp)
        {
            if (null == _hpText) {
                return;
            }

            string hpText = string.Empty;
            // Hidden HP shows a fixed mask whatever the value.
            if (_isHpSecret) {
                hpText = "????";
            } else {
                hpText = string.Format("HP{0}", hp);
            }
            _hpText.text = hpText;
        }

        #endregion //private
    }
}
