/*
 * Stores the converted cards of a gasha result as the current player's result array, then sets the
 * target card from FindNewCard(0).
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefGashaResultList
	{
		public static void Replace(List<NwoCard> display_card_list)
		{
			PlayerStatus.current.resultCardList = (from a in display_card_list
												   select a.Convert()).ToArray<Card>();
			PlayerStatus.current.targetCard = PlayerStatus.current.FindNewCard(0);
		}
	}
}
