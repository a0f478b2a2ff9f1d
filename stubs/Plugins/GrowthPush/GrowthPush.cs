// Stand-in for the Growth Push SDK: keeps what it is given (ids, tags, events) and sends nothing.
// There is no push service, so no device token ever arrives.
using System.Collections.Generic;
using UnityEngine;

public class GrowthPush
{
	public enum Environment
	{
		Production
	}

	static readonly GrowthPush instance = new GrowthPush();

	string applicationId;
	Environment environment;
	string senderId;
	readonly Dictionary<string, string> tags = new Dictionary<string, string>();

	public static GrowthPush GetInstance()
	{
		return instance;
	}

	public void Initialize(string applicationId, string credentialId, Environment environment)
	{
		this.applicationId = applicationId;
		this.environment = environment;
	}

	public void RequestDeviceToken(string senderId)
	{
		this.senderId = senderId;
	}

	public string GetDeviceToken()
	{
		return null;
	}

	public void TrackEvent(string name)
	{
		Debug.LogFormat("[GrowthPush] event {0}", name);
	}

	public void SetTag(string name, string value)
	{
		tags[name] = value;
	}
}
