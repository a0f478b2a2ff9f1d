using UniRx;

namespace Tiger.InGame.Additional
{
    /// <summary>
    /// 간단한 객체 제어자
    /// </summary>
    public class Locker
    {
        protected bool isLocked = false;

        /// <summary>
        /// Both start at -1, so a subscriber first receives -1 before any real lock or unlock
        /// happens.
        /// </summary>
        IntReactiveProperty onLockEvent = new IntReactiveProperty(-1);
        IntReactiveProperty onUnlockEvent = new IntReactiveProperty(-1);

        /// <summary>
        /// 이벤트 구독
        /// </summary>
        public System.IDisposable SubscribeOnLockEvent(System.Action<int> observer)
        {
            return onLockEvent.Subscribe(observer);
        }

        /// <summary>
        /// 이벤트 구독
        /// </summary>
        public System.IDisposable SubscribeOnUnlockEvent(System.Action<int> observer)
        {
            return onUnlockEvent.Subscribe(observer);
        }

        /// <summary>
        /// 잠김 여부 확인
        /// </summary>
        public bool IsLocked
        {
            get { return isLocked; }
        }

        /// <summary>
        /// 해제 여부 확인
        /// </summary>
        public bool IsUnlocked
        {
            get { return !isLocked; }
        }

        /// <summary>
        /// 잠겨 있으면 true, dstLockArg에 lockArg 전달
        /// </summary>
        public bool TryGetLockArg(ref int dstLockArg)
        {
            if ( true == IsLocked )
            {
                // The last lock argument is kept in the lock property, so it is still readable
                // while locked.
                dstLockArg = onLockEvent.Value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// 잠그기
        /// </summary>
        /// <param name="lockArg"></param>
        public void Lock( int lockArg = 0 )
        {
            // A second Lock while already locked is ignored, so the first lock argument is kept.
            if ( true == IsLocked )
                return;

            isLocked = true;
            // The value is set with a forced notification, so locking again with the same
            // argument as last time still raises a lock event.
            onLockEvent.SetValueAndForceNotify(lockArg);
        }

        /// <summary>
        /// 잠금해제
        /// </summary>
        public void Unlock()
        {
            if ( true == IsUnlocked )
                return;

            isLocked = false;
            // The unlock event repeats the lock argument and is likewise always notified.
            onUnlockEvent.SetValueAndForceNotify(onLockEvent.Value);
        }
    }

}
