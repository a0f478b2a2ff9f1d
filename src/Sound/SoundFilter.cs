/*
 * Suppresses repeated sound effects: through PlaySE a given SE id can start only once per
 * filteringFrameCount frames, because each id stays in a reactive list that removes it that many
 * frames after it was added.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;

namespace Sound
{
    public class SoundFilter : MonoBehaviour
    {
        public static SoundFilter instance = null;

        [SerializeField]
        int filteringFrameCount = 15;

        ReactiveCollection<uint> filteringIDList = new ReactiveCollection<uint>();

        public CriAtomSource PlaySE(uint se_id)
        {
            if(filteringIDList.Contains(se_id))
            {
                return null;
            }

            filteringIDList.Add(se_id);
            return SoundManager.PlaySE(se_id);
        }

        /// <summary>
        /// A second SoundFilter destroys only its own component, so the first one stays as
        /// instance.
        /// </summary>
        void Awake()
        {
            if(instance != null)
            {
                Destroy(this);
                return;
            }
            instance = this;
            filteringIDList.ObserveAdd()
                .DelayFrame(filteringFrameCount)
                .Subscribe(x =>
                {
                    filteringIDList.Remove(x.Value);
                })
                .AddTo(this);
        }
    }
}
