/*
 * Rebuilds the current player's login bonus list from the received entries and sets the current
 * bonus to the first one, or to null when none arrive.
 */
using System.Linq;
using System.Collections.Generic;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefLoginBonus
	{
		public static void Respace(List<NwoLoginbonus> loginbonus_list)
		{
			PlayerStatus.current.loginBonus = (from a in loginbonus_list
											   select new LoginBonus(a)).ToList<LoginBonus>();
			PlayerStatus.current.currentBonus = PlayerStatus.current.loginBonus.FirstOrDefault<LoginBonus>();
		}
	}
}
