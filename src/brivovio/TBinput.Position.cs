using UnityEngine;

namespace brivovio
{
    public partial class TBinput
    {
        // Position of the touch at this place in Input.touches; false, with pos left as it was,
        // when there is none.
        public static bool GetTouchPosition( int index, ref Vector2 pos )
        {
            if( index < Input.touchCount )
            {
                pos = Input.touches[ index ].position ;
                return true;
            }
            return false;
        }
    }
}
