/*
 * Home banner kinds as integer constants NONE (0) through NormalShop (7) on a fieldless
 * serializable struct; RECORD_SIZE is a separate constant set to 0, the same value as NONE.
 */
using System;

namespace DBaccessor
{
	//HOMEBANNERTYPE
	[Serializable]
	public struct HOMEBANNERTYPE
	{
		public const int NONE = 0;
		public const int Gasha = 1;
		public const int Scenario = 2;
		public const int Event = 3;
		public const int Multi = 4;
		public const int PVP = 5;
		public const int CashPointShop = 6;
		public const int NormalShop = 7;
		public const int RECORD_SIZE = 0;
	}
}
