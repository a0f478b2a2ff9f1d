using System;

namespace Caltenex.WebNetwork
{
	/// <summary>
	/// One present in the gift box; the times are Unix seconds, 0 when not set.
	/// </summary>
	[Serializable]
	public class NwoPresentInfo
	{
		public long id;
		public NwoContent content;
		public long get_datetime;
		public long deadline_datetime;
		public long receipt_datetime;
		public uint title_id;
		public object[] args;
	}
}
