// Stand-in for the game server's API: POST /{group}/{action} with a JSON body, answered with the game's
// envelope {result, control_code, error_message, option_messages, server_time, response}. Each action
// is a static method marked [Route("group/action")] in Api/*.cs; it reads the request and the user's
// state and fills the response sections (replace, respace, insert, update, delete, add).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RouteAttribute : Attribute
	{
		public readonly string Path;

		// Open routes are answered before a session exists (no X-Auth-Key check).
		public bool Open;

		public RouteAttribute(string path) { Path = path; }
	}

	// A refusal: the envelope carries the result and control code, and no response.
	public sealed class Refused : Exception
	{
		public readonly int Result;
		public readonly int ControlCode;

		public Refused(int result, int controlCode = 0, string message = null) : base(message ?? "refused")
		{
			Result = result;
			ControlCode = controlCode;
		}
	}

	// One request being answered.
	public sealed class Call
	{
		public static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true };

		public readonly Server Server;
		public readonly string Path;
		public readonly JsonObject Body;
		public User User;
		public readonly JsonObject Response = new JsonObject();
		public readonly List<string> OptionMessages = new List<string>();

		public Call(Server server, string path, JsonObject body)
		{
			Server = server;
			Path = path;
			Body = body;
		}

		// A request field, or its default when it was not sent.
		public T Get<T>(string field)
		{
			JsonNode node = Body[field];
			return node == null ? default(T) : node.Deserialize<T>(Json);
		}

		public bool Has(string field) { return Body[field] != null; }

		// response.{section}.{field} = value, serialized with the game's field names.
		public void Put(string section, string field, object value)
		{
			if (!(Response[section] is JsonObject s))
			{
				s = new JsonObject();
				Response[section] = s;
			}
			s[field] = JsonSerializer.SerializeToNode(value, Json);
		}

		// Adds value to the list response.{section}.{field}, first dropping the entries for which same holds.
		public void Append(string section, string field, object value, Func<JsonNode, bool> same = null)
		{
			if (!(Response[section] is JsonObject s))
			{
				s = new JsonObject();
				Response[section] = s;
			}
			if (!(s[field] is JsonArray list))
			{
				list = new JsonArray();
				s[field] = list;
			}
			if (same != null)
			{
				foreach (JsonNode old in list.Where(same).ToList()) list.Remove(old);
			}
			list.Add(JsonSerializer.SerializeToNode(value, Json));
		}
	}

	public static class Api
	{
		delegate void Handler(Call call);

		sealed class Route
		{
			internal Handler handler;
			internal bool open;
		}

		static readonly Dictionary<string, Route> routes = typeof(Api).Assembly.GetTypes()
			.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			.Select(m => (m, a: m.GetCustomAttribute<RouteAttribute>()))
			.Where(x => x.a != null)
			.ToDictionary(x => x.a.Path, x => new Route { handler = (Handler)Delegate.CreateDelegate(typeof(Handler), x.m), open = x.a.Open });

		public static IEnumerable<string> Paths { get { return routes.Keys; } }

		// Requests are answered one at a time, so a user's state never changes under a request.
		static readonly object gate = new object();

		internal static void Answer(Server server, HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath.Trim('/');
			string text = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
			var envelope = new JsonObject();
			lock (gate)
			{
				Call call = null;
				try
				{
					if (!routes.TryGetValue(path, out Route route)) throw new Refused(404, 0, "no such action " + path);
					call = new Call(server, path, (JsonNode.Parse(text.Length == 0 ? "{}" : text) as JsonObject) ?? new JsonObject());
					if (!route.open)
					{
						call.User = server.Users.Authenticate(context.Request.Headers["X-Uuid"], context.Request.Headers["X-Auth-Key"]);
					}
					route.handler(call);
					if (call.User != null) server.Users.Save(call.User);
					envelope["result"] = 0;
					envelope["control_code"] = 0;
					envelope["response"] = call.Response;
				}
				catch (Refused refused)
				{
					envelope["result"] = refused.Result;
					envelope["control_code"] = refused.ControlCode;
					envelope["error_message"] = refused.Message;
					// A refused request changes nothing: the user is read again from the saved state.
					if (call?.User != null) server.Users.Forget(call.User);
				}
				if (call != null && call.OptionMessages.Count > 0) envelope["option_messages"] = new JsonArray(call.OptionMessages.Select(m => (JsonNode)m).ToArray());
				envelope["server_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			}
			byte[] data = Encoding.UTF8.GetBytes(envelope.ToJsonString());
			using (HttpListenerResponse response = context.Response)
			{
				response.ContentType = "application/json";
				response.ContentLength64 = data.Length;
				response.OutputStream.Write(data, 0, data.Length);
			}
		}
	}
}
