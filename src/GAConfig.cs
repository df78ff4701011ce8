using UnityEngine;
using BrasaBex;
using System;
using System.Collections.Generic;

/// <summary>
/// Fluent builder: every setter returns this, so calls can be chained.
/// </summary>
public class GAConfig
{
	public BrasaBex.Mode Mode; //DEBUG, PROD
	public string UserUniqueId;
	/// <summary>
	/// Only the install event sends the IDFA.
	/// </summary>
	public string IDFA;
	public string ApplicationId;
	public string ApplicationVersion; //a.k.a. application version
	/// <summary>
	/// Device, OS and Timezone are captured when the config is created, not when events are sent.
	/// </summary>
	public string Device = SystemInfo.deviceModel;
	public string OS = SystemInfo.operatingSystem;
	/// <summary>
	/// Text form of the UTC offset from TimeSpan.ToString, e.g. "02:00:00" or "-05:00:00".
	/// </summary>
	public string Timezone = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).ToString();
	public string SDKVersion = SDK_VERSION;
    public string AnalyticsEndpoint = ANALYTICS_URL;
	/// <summary>
	/// These functions run each time an event with a non-null payload is built, so the values
	/// reflect that moment.
	/// </summary>
	public Dictionary<string, Func<string>> PayloadAdditions = new Dictionary<string, Func<string>>();

	private const string SDK_VERSION = "0.0.11";
	private const string ANALYTICS_URL = "http://analytics.example/";



	//----- STATIC VARS ----- //
	public const BrasaBex.Mode DEBUG = BrasaBex.Mode.DEBUG;
	public const BrasaBex.Mode PROD = BrasaBex.Mode.PROD;



	/// <summary>
	/// Sets the application identifier.
	/// </summary>
	/// <returns>The application identifier.</returns>
	/// <param name="appId">App identifier.</param>
	public GAConfig SetApplicationId(string appId)
	{
		ApplicationId = appId;

		return this;
	}

	/// <summary>
	/// Sets the mode.
	/// </summary>
	/// <returns>The mode.</returns>
	/// <param name="mode">Mode.</param>
	public GAConfig SetMode(BrasaBex.Mode mode)
	{
		Mode = mode;

		return this;
	}

	/// <summary>
	/// Sets the user identifier.
	/// </summary>
	/// <returns>The user identifier.</returns>
	/// <param name="userId">User identifier.</param>
	public GAConfig SetUserId(string userId)
	{
		UserUniqueId = userId;

		return this;
	}

	/// <summary>
	/// Sets the idfa (only for iOS);
	/// </summary>
	/// <returns>The IDF.</returns>
	/// <param name="idfa">Idfa.</param>
	public GAConfig SetIDFA(string idfa)
	{
		IDFA = idfa;

		return this;
	}

	/// <summary>
	/// Sets the app version.
	/// </summary>
	/// <returns>The app version.</returns>
	/// <param name="applicationVersion">App version.</param>
	public GAConfig SetApplicationVersion(string applicationVersion)
	{
		ApplicationVersion = applicationVersion;

		return this;
	}

	/// <summary>
	/// Adds additional pload addition.
	/// </summary>
	/// <returns>The to payload.</returns>
	/// <param name="key">Key.</param>
	/// <param name="valueMethod">Value method.</param>
	public GAConfig AddToPayload(string key, Func<string> valueMethod)
	{
		// Dictionary.Add throws ArgumentException when the same key is added twice.
		PayloadAdditions.Add(key, valueMethod);
		return this;
	}


}
