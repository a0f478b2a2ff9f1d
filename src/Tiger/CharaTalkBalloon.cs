/*
 * Inspector references for a talk balloon: name text, talk text and animator group; no logic.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger {
    namespace OutGame {
        public class CharaTalkBalloon : MonoBehaviour {
            public Text nameText;
            public Text talkText;
            public CompositeAnimatorGroup animatorGroup;
        }
    }
}
