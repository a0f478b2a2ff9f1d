/*
 * Toggles profiler recording from the UI and reports the state through a bool UnityEvent. Awake
 * adds a ProfileLogger to the same GameObject. Start sends the initial state, and OnSwitch flips
 * recording and then sends the new state.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Tiger.InGame.Debug
{
    /// <summary>
    /// Concrete, non-generic subclasses let these events be serialized and wired up in the
    /// Inspector.
    /// </summary>
    [Serializable]
    public class BoolEvent : UnityEvent<bool> { }

    [Serializable]
    public class IntEvent : UnityEvent<int> { }

    /// <summary>
    /// プロファイルの切り替えや記録状態を管理する
    /// </summary>
    public class RecordProfileController : MonoBehaviour
    {
        ProfileLogger logger;

        [SerializeField]
        BoolEvent onChangeStatus = new BoolEvent();


        void Awake()
        {
            logger = gameObject.AddComponent<ProfileLogger>();
        }

        
        void Start()
        {
            if (null != logger)
            {
                onChangeStatus.Invoke(logger.IsRecording);
            }
        }


        public void OnSwitch()
        {
            if (null == logger) return;

            if (logger.IsRecording)
            {
                logger.RecordEnd();
            }
            else
            {
                logger.RecordBegin();
            }

            onChangeStatus.Invoke(logger.IsRecording);
        }
    }
}
