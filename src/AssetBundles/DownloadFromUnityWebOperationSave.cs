using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace AssetBundles
{
	/// <summary>
	/// Fetches a file over HTTP and saves it at a path; with loadBundle set, the saved file is then
	/// loaded as an asset bundle.
	/// </summary>
	public class DownloadFromUnityWebOperationSave : AssetBundleLoadOperation
	{
		static readonly HttpClient s_Client = new HttpClient();

		string _path;
		bool _loadBundle;
		Task<byte[]> _task;
		bool _done;
		volatile float _progress;

		public string assetBundleName { get; private set; }
		public UnityEngine.AssetBundle assetBundle { get; private set; }
		public Exception exception;

		public DownloadFromUnityWebOperationSave(string assetBundleName, string url, string path, bool loadBundle)
		{
			this.assetBundleName = assetBundleName;
			_path = path;
			_loadBundle = loadBundle;
			_task = Fetch(url);
		}

		async Task<byte[]> Fetch(string url)
		{
			using (var response = await s_Client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead)) {
				response.EnsureSuccessStatusCode();
				long length = response.Content.Headers.ContentLength ?? 0;
				using (var stream = await response.Content.ReadAsStreamAsync())
				using (var data = new MemoryStream()) {
					byte[] buffer = new byte[65536];
					int n;
					while ((n = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0) {
						data.Write(buffer, 0, n);
						if (length > 0) {
							_progress = (float)data.Length / length;
						}
					}
					return data.ToArray();
				}
			}
		}

		/// <summary>
		/// True while the transfer runs; the file is written on the first call after it ends.
		/// </summary>
		public override bool Update()
		{
			if (_done) {
				return false;
			}
			if (!_task.IsCompleted) {
				return true;
			}
			_done = true;
			try {
				byte[] data = _task.Result;
				Directory.CreateDirectory(Path.GetDirectoryName(_path));
				File.WriteAllBytes(_path, data);
				if (_loadBundle) {
					assetBundle = UnityEngine.AssetBundle.LoadFromFile(_path);
				}
			} catch (Exception e) {
				exception = (e is AggregateException) ? e.InnerException : e;
			}
			return false;
		}

		public float progress
		{
			get { return _done ? 1f : _progress; }
		}
	}
}
