/*
 * Animates a Text from 0 up to a result value. Init binds an integer reactive property to the text
 * through a message format. The Update coroutine, which the owner runs after Init, raises that
 * property each frame until it reaches the result, then sets IsFinished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Message;

namespace Tiger.OutGame
{
    [System.Serializable]
    public class CountUpText
    {
        [SerializeField]
        private Text _text;

        private IntReactiveProperty _current = new IntReactiveProperty();
        public int ResultValue { get; private set; }

        public bool IsFinished { get; private set; }

        public void Init(GameObject baseObj, uint msgId, int resultValue)
        {
            ResultValue = resultValue;

            _current
                .Select(value => MessageManager.Instance.GetMessage(msgId, value))
                .SubscribeToText(_text)
                .AddTo(baseObj);

            _current.Value = 0;
        }

        public IEnumerator Update()
        {
            var deltaPoint = 0;

            while (ResultValue > deltaPoint)
            {
                // The step is the result times the frame time, at least 1, so the count takes
                // about one second. For example, 100 at 0.016 s per frame steps by 2.
                var clampDelta = Mathf.Clamp(Mathf.CeilToInt(ResultValue * Time.deltaTime), 1, int.MaxValue);
                deltaPoint = Mathf.Clamp(deltaPoint + clampDelta, 0, ResultValue);
                _current.Value = deltaPoint;
                yield return null;
            }

            // A result of 0 skips the loop and is shown here once. A negative result is never
            // written, so the text stays at 0.
            if (ResultValue >= 0)
            {
                _current.Value = ResultValue;
                yield return null;
            }

            IsFinished = true;
        }
    }
}
