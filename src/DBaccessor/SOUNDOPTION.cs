/*
 * Sound option codes ROM, DOWNLOAD and MEMORY as constants 0 to 2; RECORD_SIZE is 0.
 */
using System;

namespace DBaccessor
{
	//SOUNDOPTION
	[Serializable]
	public struct SOUNDOPTION
	{
		public const int ROM = 0;
		public const int DOWNLOAD = 1;
		public const int MEMORY = 2;
		public const int RECORD_SIZE = 0;
	}
}
