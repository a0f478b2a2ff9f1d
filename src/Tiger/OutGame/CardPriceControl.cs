/*
 * Holds the Text references for the selection count, coin price and rare-medal price.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    public class CardPriceControl : MonoBehaviour
	{
		public Text selectCountNumber;

		public Text coinPriceNumber;

        public Text rareMedalPriceNumber;
	}
}
