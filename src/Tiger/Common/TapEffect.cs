/*
 * Plays one burst of image particles at a screen position. Initialize clones the template particle
 * up to the maximum count under this object. Each OneShot gives a random number of those clones
 * new positions, rotations, scale and color, then fades in the group. Particles take part in the
 * fade only through the CompositeAnimatorGroup's fade-in group name. Initialize must run before
 * OneShot, because SetParticleParam walks the arrays it creates.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using UniRx;

namespace Tiger.Common
{
    public class TapEffect : MonoBehaviour
    {
        [SerializeField]
        private OutGame.CompositeAnimator _particleTemp;

        [Header("Num")]
        [SerializeField]
        private int _minParticleNum;
        [SerializeField]
        private int _maxParticleNum;

        [Header("Position")]
        [SerializeField]
        private Vector3 _startPos;
        [Space]
        [SerializeField]
        private Vector3 _minEndPos;
        [SerializeField]
        private Vector3 _maxEndPos;

        [Header("Rotation")]
        [SerializeField]
        private float _startRot;
        [SerializeField]
        private float _minEndRot;
        [SerializeField]
        private float _maxEndRot;

        [Header("Scale")]
        [SerializeField]
        private float _minScale;
        [SerializeField]
        private float _maxScale;

        [Header("Color")]
        [SerializeField]
        private Color _minColor = Color.white;
        [SerializeField]
        private Color _maxColor = Color.white;

        private RectTransform _rect;

        private OutGame.CompositeAnimatorGroup _animator;

        private OutGame.CompositeAnimator[] _particleObjects;
        private Image[] _particleImages;

        private const float _maxAngleValue = 360.0f;

        private RectTransform Rect
        {
            get {
                if (_rect == null) {
                    _rect = GetComponent<RectTransform>();
                }
                return _rect;
            }
        }

        public OutGame.CompositeAnimatorGroup Animator
        {
            get {
                if(_animator == null) {
                    _animator = gameObject.GetComponent<OutGame.CompositeAnimatorGroup>();
                }
                return _animator;
            }
        }

        public void Initialize()
        {
            // The arrays are sized by _maxParticleNum even without a template, which leaves every
            // entry null; SetParticleParam skips null entries.
            _particleObjects = new OutGame.CompositeAnimator[_maxParticleNum];
            _particleImages = new Image[_maxParticleNum];
            if (_particleTemp != null) {
                for(int i = 0; i < _particleObjects.Length; ++i) {
                    _particleObjects[i] = Instantiate(_particleTemp, Rect);
                    _particleObjects[i].name = _particleTemp.name + "_" + i;
                    _particleImages[i] = _particleObjects[i].GetComponent<Image>();
                }
                // The template itself is hidden so only the clones show.
                _particleTemp.gameObject.SetActive(false);
            }
        }

        public void OneShot(Vector3 pos)
        {
            // Deactivating first restarts an effect that is still playing when this instance is
            // reused.
            this.gameObject.SetActive(false);

            Rect.position = pos;
            SetParticleParam();

            this.gameObject.SetActive(true);
            // The object hides itself when the fade finishes. AddTo ties the subscription to this
            // component, so it is disposed when the component is destroyed.
            Animator.FadeIn().onComplete.Subscribe(_ => {
                this.gameObject.SetActive(false);
            }).AddTo(this);
        }

        private void SetParticleParam()
        {
            // Unity's integer Random.Range excludes its upper bound, so the +1 makes the count
            // inclusive: min 3 and max 6 give 3 to 6 particles.
            int validParticleNum = UnityEngine.Random.Range(_minParticleNum, _maxParticleNum + 1);
            for (int i = 0; i < _particleObjects.Length; ++i) {
                if(_particleObjects[i] == null) {
                    // MEMO::
                    // エフェクト中に行った破壊の影響
                    continue;
                }
                if (i < validParticleNum) {
                    // 回転量はparticleごとに設定する
                    float angle = UnityEngine.Random.Range(0.0f, _maxAngleValue);
                    Quaternion rot = Quaternion.AngleAxis(angle, Vector3.forward);
                    _particleObjects[i].transform.localRotation = rot;

                    _particleObjects[i].positionFrom = _startPos;
                    float rate1 = UnityEngine.Random.Range(0.0f, 1.0f);
                    // The end offset is turned by the particle's own rotation, so each particle
                    // flies in its own random direction. With both end bounds at (0,100,0) and an
                    // angle of 90, the target is about (-100,0,0).
                    _particleObjects[i].positionTo = rot * Vector3.Lerp(_minEndPos, _maxEndPos, rate1);
                    _particleObjects[i].rotationFrom = _startRot;
                    float rate2 = UnityEngine.Random.Range(0.0f, 1.0f);
                    
                    // Linear interpolation between the end-rotation bounds: min 0, max 90 and rate
                    // 0.5 give 45.
                    _particleObjects[i].rotationTo = (_maxEndRot - _minEndRot) * rate2 + _minEndRot;
                    float scale = UnityEngine.Random.Range(_minScale, _maxScale);
                    _particleObjects[i].transform.localScale = Vector3.one * scale;

                    if(_particleImages[i] != null) {
                        float rate3 = UnityEngine.Random.Range(0.0f, 1.0f);
                        _particleImages[i].color = Color.Lerp(_minColor, _maxColor, rate3);
                    }

                    _particleObjects[i].group = Animator.fadeInGroup;
                    _particleObjects[i].gameObject.SetActive(true);
                }
                else {
                    // A group name other than the fade-in group keeps these particles out of
                    // FadeIn.
                    _particleObjects[i].group = "NotUse";
                    _particleObjects[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
