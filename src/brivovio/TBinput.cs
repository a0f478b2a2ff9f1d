/*
 * Reads Unity's raw touches once per frame and turns them into gesture queries. A single
 * MonoBehaviour instance keeps per-finger TBtouch state for finger ids 0 and 1 in static fields,
 * along with a shared two-finger swipe/pinch state. Update must run before queries in a frame are
 * meaningful. It first compares current positions with last frame's PrevPos to classify two-finger
 * motion, then feeds press and timing data to each TBtouch, then sets one-frame Tap/Stop flags and
 * a swipe direction from each finger's phase. The static Get methods combine Unity's touch data
 * with that state to report taps, long presses, swipes, flicks, pinches and directions.
 */
using UnityEngine;


namespace brivovio
{
    public partial class TBinput : MonoBehaviour
    {
        //-- constant
        public const int TOUCH_INDEX_MAX = 2 ;    //許容タッチ数（0オリジン）
        /// <summary>
        /// Compared against squared distances (sqrMagnitude), so 2500 means a radius of 50 screen
        /// pixels. Tap, swipe start and flick all share it.
        /// </summary>
        public const float THRESHOLD_TAP_LENGHT = 2500.0f ;
        /// <summary>
        /// Seconds: a hold longer than this counts as a long press, a shorter release as a tap.
        /// </summary>
        public const float THRESHOLD_TAP_TIME = 0.2f ;
        /// <summary>
        /// A flick must be released while TBtouch's FlickTime is still under this many seconds.
        /// </summary>
        public const float THRESHOLD_FLICK_TIME = 0.2f ;

        //-- static
        static TBinput current ;

        //-- public
        public static bool Enable { get { return _enable ; } set { _enable = value ; } }

        /// <summary>
        /// Keeps one live instance: a later one destroys only its own component (Destroy(this), not
        /// the GameObject) and leaves the static state alone. The first instance builds one TBtouch
        /// per tracked finger id, and every static query that reads _touch needs this to have run.
        /// </summary>
        void Awake()
        {
            if( current != null )
            {
                GameObject.Destroy( this );
                return ;
            }

            current = this ;

            for( int i = 0 ; i < TOUCH_INDEX_MAX ; ++i )
            {
                _touch[i] = new TBtouch() ;
            }

            _enable = true ;
            _clear  = false ;
        }

        void Update()
        {
            // Frame time feeds both the 0.3 s double-touch delay and each TBtouch's timers.
            float delta = Time.deltaTime ;

 
            Vector2 p1 = Vector2.zero;
            Vector2 p2 = Vector2.zero;
            // Runs before the per-finger loop so that PrevPos still holds last frame's positions.
            // After that loop PrevPos equals the current position, which would make both deltas
            // zero and no gesture would ever be detected.
            if( GetTouch( 0, ref p1) && GetTouch( 1, ref p2) ) 
            {
                DoubleTouch.State new_state = DoubleTouch.State.None ;
                // prev_dir is old minus new, the reverse of the motion; the sign cancels in the
                // dot product. A squared length above 1 means the finger moved more than one
                // pixel.
                Vector2 prev_dir_1 = _touch[0].PrevPos - p1 ;
                Vector2 prev_dir_2 = _touch[1].PrevPos - p2 ;
                if( prev_dir_1.sqrMagnitude > 1f && prev_dir_2.sqrMagnitude > 1f)
                {
                    _doubleTouch.dir = p1 - _touch[0].PrevPos;
                    // A positive dot (same direction) is a two-finger swipe; opposite or
                    // perpendicular motion is a pinch. Example: finger 0 moving (+5,0) and finger
                    // 1 moving (-5,0) give a dot of -25, so a pinch, and is_out is true because
                    // the fingers spread apart.
                    if( Vector2.Dot(prev_dir_1, prev_dir_2) > 0f)
                    {
                        new_state = DoubleTouch.State.Swipe ;
                    }
                    else
                    {
                        new_state = DoubleTouch.State.Pinchi ;
                        Vector2 prev_dist = _touch[0].PrevPos - _touch[1].PrevPos;
                        Vector2 dist = p1 - p2;
                        _doubleTouch.is_out = prev_dist.sqrMagnitude < dist.sqrMagnitude;
                    }
                    // The state switches only after new_state has differed from it for more than
                    // 0.3 s of accumulated frame time, about 19 frames at 60 fps. This keeps the
                    // result from flipping between swipe and pinch on single frames.
                    if( new_state != _doubleTouch.state)
                    {
                        _doubleTouch.threshold += delta ;
                        if(_doubleTouch.threshold > 0.3f)
                        {
                            _doubleTouch.threshold = 0f;
                            _doubleTouch.state = new_state;
                        }
                    }
                }
            }
            else
            {
                // Lifting either finger drops the two-finger gesture immediately.
                _doubleTouch.state = DoubleTouch.State.None ;
            }

            //-- タッチ情報更新
            for( int i = 0 ; i < TOUCH_INDEX_MAX ; ++i )
            {
                Vector2 pos = Vector2.zero ;
                // Press is fed only on the Began frame, while Update advances the finger's TBtouch
                // every frame.
                if( GetPress( i, ref pos ) )
                {
                    _touch[i].Press( pos ) ;
                }
                _touch[i].Update( delta ) ;

                // PrevPos is refreshed only while the finger is down, so after a lift it keeps the
                // last held position.
                if( GetTouch( i, ref pos ) )
                {
                    _touch[i].PrevPos = pos ;
                }
            }
            //-- ウチら専用のタッチ情報更新
            for( int i = 0 ; i < TOUCH_INDEX_MAX ; ++i )
            {
                // Tap and Stop are one-frame flags: cleared here and set again only on the Began
                // or Ended phase.
                _touch[ i ].Tap   = false ;
                _touch[ i ].Stop  = false ;

                // Looks up the array position of fingerId i, so this matches the same finger as
                // the loop above.
                int arrayIndex = FindTouchArrayIndex( i ) ;
                // An absent finger or disabled input yields Canceled, which only clears Move.
                switch( GetTouchLawPhase( arrayIndex ) )
                {
                case UnityEngine.TouchPhase.Began:
                    GetTouchPosition( arrayIndex , ref _touch[ i ].TapStartPos ) ;
                    _touch[ i ].Tap = true ;
                    _touch[ i ].Move = false ;
                    _touch[ i ].Dir = Direction.DONOT ;
                    break ;
                case UnityEngine.TouchPhase.Moved:
                    _touch[ i ].Move = true ;
                    GetTouchPosition( arrayIndex , ref _touch[ i ].LastEndPos ) ;
                    break ;
                case UnityEngine.TouchPhase.Ended:
                    GetTouchPosition( arrayIndex, ref _touch[ i ].LastEndPos ) ;
                    _touch[ i ].Stop = true ;

                    // A direction is chosen only if a Moved phase was seen since Began. A release
                    // without movement leaves Dir at DONOT.
                    if( _touch[ i ].Move )
                    {
                        float fTouchDirSgnX = _touch[ i ].LastEndPos.x - _touch[ i ].TapStartPos.x ;
                        float fTouchDirSgnY = _touch[ i ].LastEndPos.y - _touch[ i ].TapStartPos.y ;

                        // The dominant axis wins. Example: start (100,100) and end (60,120) give
                        // dx = -40 and dy = 20; |dy| < |dx|, so LEFT. Unity's screen y grows
                        // upward, so a positive dy is UP. When |dx| equals |dy| neither branch
                        // runs and Dir stays DONOT.
                        if( Mathf.Abs( fTouchDirSgnY ) < Mathf.Abs( fTouchDirSgnX ) )
                        {
                            if( fTouchDirSgnX < 0 )
                            {
                                _touch[ i ].Dir = Direction.LEFT ;

                            }
                            else
                            {
                                _touch[ i ].Dir = Direction.RIGHT ;

                            }

                        }
                        else
                        if( Mathf.Abs( fTouchDirSgnX ) < Mathf.Abs( fTouchDirSgnY ) )
                        {
                            if( fTouchDirSgnY < 0 )
                            {
                                _touch[ i ].Dir = Direction.DOWN ;
                            }
                            else
                            {
                                _touch[ i ].Dir = Direction.UP ;
                            }

                        }
                    }
                    _touch[ i ].Move = false ;
                    break ;

                case UnityEngine.TouchPhase.Canceled:
                    _touch[ i ].Move = false ;
                    break ;
                }
            }
        }

        //-- behind 基本的にこっから下のを呼んでくだされ
        private static UnityEngine.TouchPhase GetTouchLawPhase( int i_TouchId ) 
        {
            // i_TouchId is a position in Input.touches here, not a finger id.
            if( GetInputEnable() && i_TouchId < Input.touchCount ) 
            {
                return Input.touches[ i_TouchId ].phase ;
            }
            return UnityEngine.TouchPhase.Canceled ;
        }

        // Returns the position in Input.touches of the given fingerId, or Input.touchCount if absent.
        private static int FindTouchArrayIndex( int fingerId )
        {
            // Returning touchCount for a missing finger makes GetTouchLawPhase fall through to
            // Canceled instead of indexing past the array.
            int count = Input.touchCount ;
            for( int j = 0 ; j < count ; ++j )
            {
                if( Input.touches[ j ].fingerId == fingerId )
                {
                    return j ;
                }
            }
            return count ;
        }


        public static bool GetEnable()
        {
            return _enable ;
        }

        /// <summary>
        /// Input counts as enabled only when _enable is set and _clear is not. Only the phase
        /// lookups consult this; the position queries read Input directly.
        /// </summary>
        static private bool GetInputEnable()
        {
            if( _enable && !_clear )
            {
                return true ;
            }
            else
            {
                return false ;
            }
        }

        /// <summary>
        /// Counts every finger on screen, not only the two tracked ids.
        /// </summary>
        public static int GetTouchCount()
        {
            int count = Input.touchCount ;
            return count ;
        }

        /// <summary>
        /// index is a fingerId, which Unity keeps stable for a finger's lifetime even as its
        /// position in Input.touches shifts. pos is left unchanged when that finger is not down.
        /// </summary>
        public static bool GetTouch( int index, ref Vector2 pos )
        {
    		int count = Input.touchCount ;
    		for( int i = 0 ; i < count ; ++i ) 
            {
                Touch t = Input.touches[ i ] ;
                if( t.fingerId == index ) 
                {
                    pos = t.position;
                    return true ;
                }
            }
            return false ;
        }
        
        //長押し
        public static bool GetTouchLong( int index, ref Vector2 pos )
        {
            // Long press means the finger is down and TBtouch's TapTime exceeds 0.2 s. pos is
            // written whenever the finger is down, even when the result is false.
            Vector2 p = Vector2.zero ;
            if( TBinput.GetTouch( index, ref p ) )
            {
                pos = p ;
                return _touch[ index ].TapTime > THRESHOLD_TAP_TIME ;
            }
            return false ;
        }

        /// <summary>
        /// True only on the frame the finger touches down.
        /// </summary>
        public static bool GetPress( int index, ref Vector2 pos )
        {
    		int count = Input.touchCount ;
    		for( int i = 0 ; i < count ; ++i ) 
            {
                Touch t = Input.touches[ i ] ;
                if( t.fingerId == index && t.phase == UnityEngine.TouchPhase.Began )
                {
                    pos = t.position;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Canceled also counts as a release, so an interrupted touch can still report a tap or
        /// flick.
        /// </summary>
        public static bool GetRelease( int index, ref Vector2 pos )
        {
    		int count = Input.touchCount ;
    		for( int i = 0 ; i < count ; ++i ) 
            {
                Touch t = Input.touches[ i ] ;
                if( t.fingerId == index )
                {
                    if( t.phase == UnityEngine.TouchPhase.Ended || t.phase == UnityEngine.TouchPhase.Canceled )
                    {
                        pos = t.position;
                        return true;
                    }
                }
            }
            return false ;
        }

        public static bool GetTap( int index, ref Vector2 pos )
        {
            // Rejects ids outside the tracked range before indexing _touch. A tap is a release
            // within 50 pixels of StartPos and under 0.2 s of TapTime. Example: a release 30 px
            // away after 0.1 s gives 900 < 2500 and counts as a tap.
            if( index < 0 || index >= TOUCH_INDEX_MAX )     return false ;

            Vector2 p = Vector2.zero ;
            if( GetRelease( index, ref p ) )
            {
                if( ( ( p - _touch[ index ].StartPos ).sqrMagnitude < THRESHOLD_TAP_LENGHT ) && ( _touch[ index ].TapTime < THRESHOLD_TAP_TIME ) )
                {
                    pos = p ;
                    return true ;
                }
            }
            return false ;
        }


        /// <summary>
        /// Once a held finger has strayed past 50 pixels, this reports the original StartPos, not
        /// the current point. It keeps returning true every frame while the finger stays that far
        /// away.
        /// </summary>
        public static bool GetSwipeStart( int index, ref Vector2 start )
        {
            Vector2 p = Vector2.zero ;
            if( GetTouch( index, ref p ) )
            {
                if( ( p - _touch[ index ].StartPos ).sqrMagnitude > THRESHOLD_TAP_LENGHT )
                {
                    start = _touch[ index ].StartPos ;
                    return true ;
                }

            }
            return false ;
        }

        /// <summary>
        /// Movement since the previous frame, taken straight from Unity. It ignores the enable
        /// flags and the tracked range.
        /// </summary>
        public static bool GetSwipeDelta( int index, ref Vector2 delta_dir )
        {
            int count = Input.touchCount ;
    		for( int i = 0 ; i < count ; ++i ) 
            {
                Touch t = Input.touches[ i ] ;
                if( t.fingerId == index ) 
                {
                    delta_dir = t.deltaPosition;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// dir is the unnormalized start-to-release vector, so its length carries the flick
        /// distance.
        /// </summary>
        public static bool GetFlick( int index, ref Vector2 dir )
        {
            if( index < 0 || index >= TOUCH_INDEX_MAX )     return false ;

            Vector2 p = Vector2.zero ;
            if( GetRelease( index, ref p ) )
            {
                Vector2 st_dir = p - _touch[ index ].StartPos ;
                if( st_dir.sqrMagnitude > THRESHOLD_TAP_LENGHT && _touch[ index ].FlickTime < THRESHOLD_FLICK_TIME )
                {
                    dir = st_dir ;
                    return true ;
                }
            }
            return false ;
        }

        public static bool GetFlick( int index, ref Vector2 start, ref Vector2 end )
        {
            if( index < 0 || index >= TOUCH_INDEX_MAX )     return false ;

            // end is filled by GetRelease on any release, even when the motion turns out not to be
            // a flick.
            if( GetRelease( index, ref end ) )
            {
                if(  ( end - _touch[ index ].StartPos ).sqrMagnitude > THRESHOLD_TAP_LENGHT && _touch[ index ].FlickTime < THRESHOLD_FLICK_TIME )
                {
                    start = _touch[ index ].StartPos ;
                    return true ;
                }
            }
            return false ;
        }
        
        /// <summary>
        /// Reads the state Update settled on. dir is finger 0's movement during the latest frame in
        /// which both fingers moved.
        /// </summary>
        public static bool GetDoubleSwipe( ref Vector2 dir )
        {
            if( _doubleTouch.state == DoubleTouch.State.Swipe )
            {
                dir = _doubleTouch.dir ;
                return true ;
               
            }
            return false ;
        }
        
        /// <summary>
        /// is_out is true when the distance between the fingers grew in the latest frame in which
        /// both moved.
        /// </summary>
        public static bool GetPinchi( ref Vector2 dir, ref bool is_out )
        {
            if( _doubleTouch.state == DoubleTouch.State.Pinchi )
            {
                dir = _doubleTouch.dir ;
                is_out = _doubleTouch.is_out ;
                return true ;
            }
            return false ;
        }

        //-- タッチのフェーズを取得 -------------------
        public static TBinput.TouchPhase GetTouchPhase( int i_TouchId ) 
        {
            // Checks run in a fixed priority: the one-frame Tap wins over Move, and Move over
            // Stop, then Unity's raw Canceled and Stationary phases. Anything else, or disabled
            // input, gives DoNot.
            if( GetInputEnable() && i_TouchId < Input.touchCount ) 
            {
                if( _touch[ i_TouchId ].Tap ) {
                    return TBinput.TouchPhase.Began ;
                } else if( _touch[ i_TouchId ].Move ) {
                    return TBinput.TouchPhase.Moved ;
                } else if( _touch[ i_TouchId ].Stop ) {
                    return TBinput.TouchPhase.Ended ;
                } else if( Input.touches[ i_TouchId ].phase == UnityEngine.TouchPhase.Canceled ) {
                    return TBinput.TouchPhase.Canceled ;
                } else if( Input.touches[ i_TouchId ].phase == UnityEngine.TouchPhase.Stationary ) {
                    return TBinput.TouchPhase.Stationary ;
                }
                
                return TBinput.TouchPhase.DoNot ;
            }
            return TBinput.TouchPhase.DoNot ;
        }

        //-- 方向入力
        public static TBinput.Direction GetTouchDirection( int i_TouchId )
        {
             // Dir is set when a moving finger is released and persists until that finger's next
             // Began resets it to DONOT.
             return _touch[i_TouchId].Dir;
        }

        //-- private
        static TBtouch[]    _touch = new TBtouch[TOUCH_INDEX_MAX] ;
        /// <summary>
        /// Also reachable through the Enable property. Being static, the flag is shared by every
        /// caller and outlives the instance.
        /// </summary>
        static bool         _enable ;
        static bool         _clear ;
        static DoubleTouch  _doubleTouch = new DoubleTouch();
        /// <summary>
        /// Two-finger gesture state: written only in Update and read by GetDoubleSwipe and
        /// GetPinchi.
        /// </summary>
        class DoubleTouch
        {
            public enum State
            {
                None   = 0,
                Swipe  = 1,
                Pinchi = 2
            }
            public Vector2  dir       = Vector2.zero;
            public State    state     = State.None;
            /// <summary>
            /// Seconds accumulated while a different state was detected; reset to 0 when the switch
            /// happens.
            /// </summary>
            public float    threshold = 0f;
            public bool     is_out    = false;
        }

        /// <summary>
        /// Dominant-axis result of a finished drag; DONOT means no drag or a tie between the axes.
        /// </summary>
        public enum Direction
        {
            DONOT = 0,
            LEFT  = 1,
            UP    = 2,
            RIGHT = 3,
            DOWN  = 4
        }

        // タッチフェーズ
        public enum TouchPhase
        {
            /// <summary>
            /// Mirrors Unity's touch phases, with an extra DoNot meaning no usable touch.
            /// </summary>
            Began       = 0,
            Moved       = 1,
            Stationary  = 2,
            Ended       = 3,
            Canceled    = 4,
            DoNot       = 5,
        }
    }

}
