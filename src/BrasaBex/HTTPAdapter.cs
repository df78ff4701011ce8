/*
 * Posts one event as UTF-8 JSON to the configured endpoint in a coroutine run by the SceneAdapter,
 * polling each frame until the request is done, then calls one of the two callbacks.
 */
using System;
using UnityEngine;
using System.Collections;
using BrasaBex;
using System.Text;
using Newtonsoft.Json;

namespace BrasaBex
{
	public static class HTTPAdapter
	{
		private const int TIMEOUT = 5;

		public static void SendEvent(SceneAdapter adapter, GAConfig config, Event anEvent, Action onSuccess, Action onFailure)
		{
			adapter.AttachCoroutine(SendEvent(config, anEvent, onSuccess, onFailure));
		}

		private static IEnumerator SendEvent(GAConfig config, Event anEvent, Action onSuccess, Action onFailure)
		{
			WWW www = new WWW(config.AnalyticsEndpoint, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(anEvent)));

			while (!www.isDone) // wait until the request has been fully processed
				yield return null; // continue next frame

			// Only a reply body of exactly "ok" with no error counts as success; any other body is
			// treated as a failure.
			if(www.error == null && www.text == "ok") 
			{
				onSuccess();
			}
			else
			{
				Debug.LogWarning("[GA, HTTP] There was an error sending event, event will be buffered in local storage. Details: " + www.error);
				onFailure();
			}
		}
	}
}
