namespace DBaccessor {
public partial class DB {

	/// <summary>
	/// Languages of the message groups; MESSAGEGROUP holds one res_id, so one language.
	/// </summary>
	public enum eLANGUAGE {
		Japanese,
		CountLimit,
	}

	public struct HelpDB {
		/// <summary>
		/// Header title message ids; 0 shows no title.
		/// </summary>
		public enum Id : uint {
			MultiMatching = 0,
		}
	}
}
}
