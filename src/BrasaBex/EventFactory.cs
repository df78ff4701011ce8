/*
 * Builds an Event from the session, the config and the event type. It sets a timestamp, the user
 * and application ids, a one-letter type code, the session index and time, type-specific details,
 * and the caller's payload merged with the config's payload additions. The type code is computed
 * before the details, so an unsupported type throws before any details are built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrasaBex
{
	public static class EventFactory
	{
		public static Event CreateEvent(Session session, EventType type, Dictionary<string, string> payload, string eventName, int amount, GAConfig config)
		{
			Event evt = new Event();

			evt.t = Util.GetTime();
			evt.u = config.UserUniqueId;
			evt.a = config.ApplicationId;
			evt.e = GetEventTypeName(type);
			evt.s = GetSessionDetails(session);
			evt.d = GetEventDetails(type, eventName, amount, config);
			// The payload dictionary is changed in place and then stored on the event; a null
			// payload, as install and login pass, gets no additions and p stays null.
			AddPayloadAdditions(config, payload);
			evt.p = payload;



			return evt;
		}

		private static void AddPayloadAdditions(GAConfig config, Dictionary<string, string> payload)
		{
			if(payload != null)
			{
				// Each addition's function is called now, so its value reflects the moment the
				// event is made; a key the caller already set keeps the caller's value.
				foreach(KeyValuePair<string, Func<string>> entry in config.PayloadAdditions)
				{
					// Disallow key collusion, ignore addition if it already exists
					if(!payload.ContainsKey(entry.Key))
					{
						payload.Add(entry.Key, entry.Value());
					}
					else
					{
						Debug.LogWarning("[GA] Key collusion on key: " + entry.Key + " . Ignoring payload addition, continue with parameter provided.");
					}
				}
			}
		}

		private static Dictionary<string, string> GetEventDetails(EventType type, string eventName, int amount, GAConfig config)
		{
			Dictionary<string, string> eventDetails = new Dictionary<string, string>();

			// Every case adds app_version; revenue stores its amount as a decimal string, for
			// example 250 becomes "250".
			switch(type)
			{
			case EventType.EVENT:
				eventDetails.Add("ev", eventName);
				eventDetails.Add("app_version", config.ApplicationVersion.ToString());
				break;
			case EventType.INSTALL:
				eventDetails.Add("idfa_gaid", config.IDFA);
				eventDetails.Add("device", config.Device);
				eventDetails.Add("os", config.OS);
				eventDetails.Add("app_version", config.ApplicationVersion.ToString());
				eventDetails.Add("tz", config.Timezone);
				break;
			case EventType.LOGIN:
				eventDetails.Add("app_version", config.ApplicationVersion.ToString());
				eventDetails.Add("sdk_version", config.SDKVersion.ToString());
				break;
			case EventType.REVENUE:
				eventDetails.Add("amount", amount.ToString());
				eventDetails.Add("app_version", config.ApplicationVersion.ToString());
				break;
			}

			return eventDetails;
		}

		private static Dictionary<string, string> GetSessionDetails(Session session)
		{
			Dictionary<string, string> sessionDetails = new Dictionary<string, string>();
			sessionDetails.Add("i", session.GetIndex().ToString());
			sessionDetails.Add("st", session.GetSessionTime().ToString());

			return sessionDetails;
		}

		/// <summary>
		/// Gets the event type name.
		/// </summary>
		/// <returns>The event type name.</returns>
		/// <param name="type">Type.</param>
		private static string GetEventTypeName(EventType type)
		{
			switch(type)
			{
			case EventType.EVENT:
				return "c";
			case EventType.INSTALL:
				return "i";
			case EventType.LOGIN:
				return "l";
			case EventType.REVENUE:
				return "r";
			}

			// Reached only for an enum value outside the four cases.
			throw new NotImplementedException("Event type not implemented.");
		}
	}
}
