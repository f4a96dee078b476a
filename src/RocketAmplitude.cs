/*
 * A lazily created singleton that keeps an API key, a user id, merged user properties and a
 * session id, and writes each call to the Unity console with an "[Amplitude]" prefix. No shown
 * call sends anything. Call UseAdID before init if the init log line should mention the ad id. The
 * device id lives in PlayerPrefs, so it survives restarts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The game's analytics agent: it keeps the session, user and device and logs what would be sent.
public class RocketAmplitude
{
	/// <summary>
	/// PlayerPrefs key under which the generated device GUID is stored.
	/// </summary>
	private const string DeviceIdKey = "RocketAmplitudeDeviceId";
	private static RocketAmplitude instance;

	private string apiKey;
	private string userId;
	private bool useAdId;
	/// <summary>
	/// -1 means no session is open; endSession puts it back to -1.
	/// </summary>
	private long sessionId = -1;
	private readonly Dictionary<string, object> userProperties = new Dictionary<string, object>();

	public bool logging;

	public static RocketAmplitude Instance
	{
		get { return instance ?? (instance = new RocketAmplitude()); }
	}

	public void init(string apiKey)
	{
		this.apiKey = apiKey;
		Log("init " + apiKey + (useAdId ? " (ad id)" : string.Empty));
	}

	public void UseAdID()
	{
		useAdId = true;
	}

	public void startSession()
	{
		// DateTime ticks are 100 ns each, 10,000 per millisecond, so this counts milliseconds
		// since year 1, not since the Unix epoch.
		sessionId = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
		Log("startSession " + sessionId);
	}

	public void endSession()
	{
		Log("endSession " + sessionId);
		sessionId = -1;
	}

	public void setUserId(string userId)
	{
		this.userId = userId;
	}

	public void setUserProperties(Dictionary<string, object> properties)
	{
		// Merges into the stored properties, so a repeated key keeps the newest value; a null
		// dictionary throws.
		foreach (KeyValuePair<string, object> property in properties)
		{
			userProperties[property.Key] = property.Value;
		}
	}

	public void logEvent(string eventName, Dictionary<string, object> parameters)
	{
		// A null parameters dictionary logs the event with no parameter list.
		Log("logEvent " + eventName + " user " + userId + " (" + userProperties.Count + " user properties)" + (parameters == null ? string.Empty : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value))));
	}

	public void logRevenue(string productId, int quantity, double price)
	{
		Log("logRevenue " + productId + " x" + quantity + " " + price + " user " + userId);
	}

	public string getDeviceId()
	{
		// The first call creates and saves a GUID, so every later call, and every later run,
		// returns the same id.
		if (!PlayerPrefs.HasKey(DeviceIdKey))
		{
			PlayerPrefs.SetString(DeviceIdKey, Guid.NewGuid().ToString());
			PlayerPrefs.Save();
		}
		return PlayerPrefs.GetString(DeviceIdKey);
	}

	private void Log(string message)
	{
		Debug.Log("[Amplitude] " + message);
	}
}
