/*
 * Named integer control codes None (0) through Retry (5) on a fieldless serializable struct;
 * RECORD_SIZE is also 0.
 */
using System;

namespace DBaccessor
{
	//ERRORCONTROLCODE
	[Serializable]
	public struct ERRORCONTROLCODE
	{
		public const int None = 0;
		public const int ToTitle = 1;
		public const int AppUpdate = 2;
		public const int Maintenance = 3;
		public const int ToHome = 4;
		public const int Retry = 5;
		public const int RECORD_SIZE = 0;
	}
}
