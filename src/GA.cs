using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Static front for the analytics SDK. Every call only logs an error until Init has succeeded.
/// </summary>
public static class GA
{

	private static BrasaBex.GAnalytics _analytics = null;

	/// <summary>
	/// Init the specified config.
	/// </summary>
	/// <param name="config">GAConfig</param>
	public static void Init(GAConfig config)
	{
		// config must not be null, because IsValidConfig reads its fields directly.
		if(IsValidConfig(config))
		{
			// A second Init is ignored, even with a different config.
			if(_analytics == null)
			{
				// Construction immediately queues a login event, plus an install event on first
				// run.
				_analytics = new BrasaBex.GAnalytics(config);
			}
			else
			{
				Debug.LogWarning("[GA] Already initialized, no action taken.");
			}
		}
		else
		{
			Debug.LogError("[GA] Invalid configuration provided.");
		}
	}

	/// <summary>
	/// Tracks the event.
	/// </summary>
	/// <param name="eventType">Event type</param>
	/// <param name="parameters">Parameters</param>
	public static void TrackEvent(string eventType, Dictionary<string, string> parameters = null)
	{
		if(_analytics != null)
		{
			_analytics.TrackEvent(eventType, parameters);
		}
		else
		{
			Debug.LogError("[GA] SDK has not been initialized. Initialize it first with BrasaBex.Init().");
		}
	}

	/// <summary>
	/// Tracks the revenue.
	/// </summary>
	/// <param name="amount">Amount.</param>
	/// <param name="parameters">Parameters.</param>
	public static void TrackRevenue(int amount, Dictionary<string, string> parameters = null)
	{
		if(_analytics != null)
		{
			_analytics.TrackRevenue(amount, parameters);
		}
		else
		{
			Debug.LogError("[GA] SDK has not been initialized. Initialize it first with BrasaBex.Init().");
		}
	}

	/// <summary>
	/// Validates the config and provides feedback if something's missing / invalid.
	/// Should be called first when doing your init call.
	/// </summary>
	/// <returns>The valid config.</returns>
	/// <param name="config">Config.</param>
	private static bool IsValidConfig(GAConfig config)
	{
		// Checks stop at the first missing field, so one call logs at most one config error.
		if(String.IsNullOrEmpty(config.ApplicationId))
		{
            Debug.LogError("[GA, Config] Config does not provide an application identifier.");
			return false;
		}

		if(String.IsNullOrEmpty(config.UserUniqueId))
		{
            Debug.LogError("[GA, Config] Config does not provide a unique user identifier.");
			return false;
		}

		if(String.IsNullOrEmpty(config.ApplicationVersion))
		{
			Debug.LogError("[GA, Config] Config does not provide an Application Version, events will not be logged without a version.");
			return false;
		}

		return true;
	}
}
