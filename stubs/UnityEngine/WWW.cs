// Stand-in for UnityEngine.WWW: reads a file:// or jar:file:// address from disk at once (no network).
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
			try
			{
				bytes = File.ReadAllBytes(path);
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				error = e.Message;
			}
		}

		public byte[] bytes { get; private set; }

		public string error { get; private set; }

		public override bool keepWaiting
		{
			get { return false; }
		}
	}
}
