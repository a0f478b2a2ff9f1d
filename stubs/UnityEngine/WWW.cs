// Stand-in for UnityEngine.WWW: reads a file:// or jar:file:// address from disk at once (no network);
// a missing file gives no bytes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			int scheme = url.IndexOf("file://", StringComparison.Ordinal);
			string path = scheme >= 0 ? url.Substring(scheme + "file://".Length) : url;
			bytes = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
		}

		public byte[] bytes { get; private set; }

		public override bool keepWaiting
		{
			get { return false; }
		}
	}
}
