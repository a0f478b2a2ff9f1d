/*
 * Declares a MonoBehaviour with no fields or callbacks.
 */
using UnityEngine;

namespace Tiger.OutGame
{
    public class DebugTopControl : MonoBehaviour
    {
    }
}
