/*
 * Only exposes a Text reference for a gem count, with no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
  public class CoinExtinctionControl : MonoBehaviour
  {
    public Text gemCount;
  }
}
