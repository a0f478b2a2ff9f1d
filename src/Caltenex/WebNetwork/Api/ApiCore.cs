using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Tiger.Common;

namespace Caltenex.WebNetwork
{
	/// <summary>
	/// One request to the game server: POST {url}/{group}/{action} with the request fields as a JSON
	/// object. The reply is an envelope {result, control_code, error_message, option_messages,
	/// server_time, response}; on result 0 the response is applied to the game's state before the
	/// caller's callback runs.
	/// </summary>
	public abstract class ApiCore
	{
		private static readonly HttpClient client = new HttpClient();

		internal static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true };

		public int Result { get; private set; }

		public int ControlCode { get; private set; }

		public string ErrorMessage { get; private set; } = string.Empty;

		public string[] OptionMessages { get; private set; } = new string[0];

		public bool IsRetry { get; set; }

		protected readonly Dictionary<string, object> request = new Dictionary<string, object>();

		// Sent again unchanged when the same object is retried, so the server can tell a resend.
		private readonly string retransKey = Guid.NewGuid().ToString("N");

		/// <summary>"ApiUserRegistertime" → "user/registertime".</summary>
		protected string Path
		{
			get {
				var m = Regex.Match(GetType().Name, "^Api([A-Z][a-z]+)([A-Z][a-z]+)$");
				return m.Groups[1].Value.ToLowerInvariant() + "/" + m.Groups[2].Value.ToLowerInvariant();
			}
		}

		protected virtual string BaseUrl
		{
			get { return Data.Instance.network_data.url; }
		}

		protected abstract void ReadResponse(JsonElement response);

		/// <summary>Hands the response to the NetRef appliers.</summary>
		protected virtual void Apply()
		{
		}

		protected void Set(string key, object value)
		{
			request[key] = value;
		}

		protected static void Put<T>(T value, Action<T> applier) where T : class
		{
			if (value != null) {
				applier(value);
			}
		}

		protected static void Put<T>(T? value, Action<T> applier) where T : struct
		{
			if (value.HasValue) {
				applier(value.Value);
			}
		}

		public IEnumerator ConnectingCore()
		{
			var network_data = Data.Instance.network_data;
			var message = new HttpRequestMessage(HttpMethod.Post, BaseUrl.TrimEnd('/') + "/" + Path);
			message.Content = new StringContent(JsonSerializer.Serialize(request, JsonOptions), Encoding.UTF8, "application/json");
			message.Headers.Add("X-Uuid", Data.Instance.local_save.uuid ?? string.Empty);
			message.Headers.Add("X-Auth-Key", network_data.auth_key ?? string.Empty);
			message.Headers.Add("X-Retrans-Key", retransKey);
			Task<string> task = Send(message);
			// Frames run on a simulated clock, so each frame lends the request a few milliseconds.
			while (!((IAsyncResult)task).AsyncWaitHandle.WaitOne(5)) {
				yield return null;
			}
			if (task.IsFaulted || !Read(task.Result)) {
				Result = -1;
				ControlCode = 5;
				ErrorMessage = task.IsFaulted ? task.Exception.GetBaseException().Message : "invalid reply";
				OptionMessages = new string[0];
			} else if (Result == 0) {
				Apply();
			}
		}

		private static async Task<string> Send(HttpRequestMessage message)
		{
			using (message)
			using (var reply = await client.SendAsync(message).ConfigureAwait(false)) {
				return await reply.Content.ReadAsStringAsync().ConfigureAwait(false);
			}
		}

		private bool Read(string body)
		{
			try {
				using (var document = JsonDocument.Parse(body)) {
					return ReadEnvelope(document.RootElement);
				}
			} catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException) {
				return false;
			}
		}

		private bool ReadEnvelope(JsonElement root)
		{
			if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty("result", out var result)) {
				return false;
			}
			Result = result.GetInt32();
			ControlCode = root.TryGetProperty("control_code", out var code) ? code.GetInt32() : 0;
			ErrorMessage = root.TryGetProperty("error_message", out var error) && error.ValueKind == JsonValueKind.String ? error.GetString() : string.Empty;
			OptionMessages = root.TryGetProperty("option_messages", out var options) && options.ValueKind == JsonValueKind.Array
				? options.Deserialize<string[]>() : new string[0];
			if (root.TryGetProperty("server_time", out var time) && time.GetInt64() > 0) {
				Data.Instance.network_data.server_time = time.GetInt64();
				Utility.ServerUnixTimeOffset = time.GetInt64() - Utility.ToUnixTime(DateTime.Now);
			}
			root.TryGetProperty("response", out var response);
			ReadResponse(response);
			return true;
		}

		public override string ToString()
		{
			return string.Format("{0} result={1} control_code={2} {3}", Path, Result, ControlCode, ErrorMessage);
		}
	}

	/// <summary>
	/// A request whose reply has sections (replace, respace, insert, update, delete, add) of its own
	/// fields. The response object is always there after a reply, its sections only when sent.
	/// </summary>
	public abstract class ApiCore<TResponse> : ApiCore where TResponse : new()
	{
		public TResponse response;

		protected override void ReadResponse(JsonElement element)
		{
			response = element.ValueKind == JsonValueKind.Object
				? element.Deserialize<TResponse>(JsonOptions) : new TResponse();
		}
	}

	/// <summary>Result codes shared by every request.</summary>
	public enum ResultCode
	{
		SUCCESS = 0,
	}

	public static class API_RESULT
	{
		public static class DEF
		{
			public const int OK = 0;
		}
	}
}
