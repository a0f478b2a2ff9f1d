/*
 * Tank event function codes None, Play and Stop as constants 0 to 2; RECORD_SIZE is 0.
 */
using System;

namespace DBaccessor
{
	//TANKEVENTFUNCTION
	[Serializable]
	public struct TANKEVENTFUNCTION
	{
		public const int None = 0;
		public const int Play = 1;
		public const int Stop = 2;
		public const int RECORD_SIZE = 0;
	}
}
