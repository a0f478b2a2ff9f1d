using UnityEngine;

namespace brivovio
{
    public partial class TBinput
    {
        // Position of the touch at this place in Input.touches; pos is left as it was when there
        // is none.
        public static void GetTouchPosition( int index, ref Vector2 pos )
        {
            if( index < Input.touchCount )
            {
                pos = Input.touches[ index ].position ;
            }
        }
    }
}
