using System;
using UnityEngine;
using System.Collections.Generic;

namespace BrasaBex
{
	/// <summary>
	/// Ties together the adapter, buffer and session. GA.Init creates it once.
	/// </summary>
	public class GAnalytics
	{
		/// <summary>
		/// Static, so this store is shared by every instance and created when the class is first
		/// used.
		/// </summary>
		private static Assets.Script.Framework.Util.DictionaryFile m_storage = new Assets.Script.Framework.Util.DictionaryFile("brasabex_store", string.Empty, string.Empty);

		private const String FILENAME = "brasabex_store";
		private const String BUFFER_FILENAME = "brasabex_buffer";
		private const String IS_INSTALL_SENT = "installSent";

		private SceneAdapter m_adapter;
		private GameObject m_object;
		private Buffer m_buffer;
		private Mode m_mode;
		private Session m_session;
		private GAConfig m_config;
		private long m_lastIndex = -1;


		public GAnalytics(GAConfig config)
		{
			m_mode = config.Mode;
			m_config = config;

			if(m_mode == Mode.DEBUG)
			{
				Debug.Log ("[GA] Initializing BrasaBex with Debug.");
			}

			// Order matters. The buffer needs the adapter to run its requests, and the install and
			// login events need both the buffer and the session.
			InitAdapter();
			InitBuffer();
			InitSession();

			// Install is sent only while the installSent key is absent. The flag is set as soon as
			// the event is queued, not when the server accepts it.
			if(!HasSentInstallBefore())
			{
				TrackInstall();
			}

			// Called directly because InitSession never tracks a login for the very first session.
			TrackLogin();

		}

		public void TrackEvent(string eventType, Dictionary<string, string> parameters)
		{
			if(m_mode == Mode.DEBUG)
			{
				Debug.Log("[GA] Tracking Event.");
			}

			// Copies the parameters, so payload additions go into the copy and not the caller's
			// dictionary.
			Dictionary<string, string> parametersCopy = new Dictionary<string, string>();

			if(parameters != null)
			{
				foreach(KeyValuePair<string, string> item in parameters)
				{
					parametersCopy.Add(item.Key, item.Value);
				}
			}

			Event evt = GetEvent(EventType.EVENT, parametersCopy, eventType, 0);
			SendEvent(evt);
		}

		public void TrackRevenue(int amount, Dictionary<string, string> parameters)
		{
			if(m_mode == Mode.DEBUG)
			{
				Debug.Log("[GA] Tracking Revenue.");
			}

			Dictionary<string, string> parametersCopy = new Dictionary<string, string>();

			if(parameters != null)
			{
				foreach(KeyValuePair<string, string> item in parameters)
				{
					parametersCopy.Add(item.Key, item.Value);
				}
			}

			Event evt = GetEvent(EventType.REVENUE, parametersCopy, null, amount);
			SendEvent(evt);
		}

		private void TrackInstall()
		{
			if(m_mode == Mode.DEBUG)
			{
				Debug.Log("[GA] Tracking install.");
			}

			Event evt = GetEvent(EventType.INSTALL, null, null, 0);
			SendEvent(evt);

			m_storage.SetBool(IS_INSTALL_SENT, true, true);
		}

		private void TrackLogin()
		{
			if(m_mode == Mode.DEBUG)
			{
				Debug.Log("[GA] Tracking login.");
			}

			Event evt = GetEvent(EventType.LOGIN, null, null, 0);
			SendEvent(evt);
		}

		/// <summary>
		/// Sends the event.
		/// </summary>
		/// <param name="anEvent">An event.</param>
		private void SendEvent(Event anEvent)
		{
			Debug.Log ("Sending event: " + Newtonsoft.Json.JsonConvert.SerializeObject (anEvent));
			m_buffer.Send(anEvent);
		}

		/// <summary>
		/// Gets the event.
		/// </summary>
		/// <returns>The event.</returns>
		/// <param name="type">Type.</param>
		private Event GetEvent(EventType type, Dictionary<string, string> payload, string eventName, int amount)
		{
			return EventFactory.CreateEvent(m_session, type, payload, eventName, amount, m_config);
		}

		/// <summary>
		/// Determines whether this instance has sent install before.
		/// </summary>
		/// <returns><c>true</c> if this instance has sent install before; otherwise, <c>false</c>.</returns>
		private bool HasSentInstallBefore()
		{
			return m_storage.HasKey(IS_INSTALL_SENT);
		}

		/// <summary>
		/// Raises the application pause event. Kills session and saves buffer on pause, restart session and kick buffer on unpause
		/// </summary>
		/// <param name="pauseState">If set to <c>true</c> pause state.</param>
		private void OnApplicationPause(bool pauseState)
		{
			// Pause ends the session, then saves the buffer, which stays live: a request in flight
			// finishes on it, so no second buffer sends its events again. Resume kicks the buffer
			// and starts a new session.
			if(pauseState == true)
			{
				KillSession();
				m_buffer.Persist();
			}
			else
			{
				m_buffer.KickQueue();
				InitSession();
			}
		}

		/// <summary>
		/// Determines whether the current session differs from the last ended one.
		/// </summary>
		/// <returns><c>true</c>, if a session has ended before and the current one has another index, <c>false</c> otherwise.</returns>
		private bool IsANewSession()
		{
			// -1 means no session has ended yet, so this won't happen on the first session start.
			return (m_lastIndex != m_session.GetIndex() && m_lastIndex != -1);
		}

		/// <summary>
		/// Reached through SceneAdapter, whose OnApplicationQuit forwards here.
		/// </summary>
		void OnApplicationQuit()
		{
			Terminate();
		}

		private void Terminate()
		{
			KillSession();
			KillBuffer();
			m_storage.Write();
			DestroyAdapter();
		}

		private void InitSession()
		{
			if (m_session != null)
			{
				KillSession();
			}

			// The session is built from the shared store. A login is tracked only when its index
			// differs from the index saved at the last KillSession.
			m_session = new Session(m_storage);

			Debug.Log("<color=yellow>[GA] Creating session.</color>");

			//starting new session.
			if (IsANewSession())
			{
				Debug.Log("<color=yellow>[GA] Session is a new session, tracking new login.</color>");
				//track login/entrance only if it's a new session
				TrackLogin();
			}
		}

		private void KillSession()
		{
			if (m_session != null)
			{
				// The index is saved before ending, so the next InitSession can tell a new session
				// from a resumed one.
				m_lastIndex = m_session.GetIndex();

				m_session.EndSession();
					
				m_session = null;
			}
		}

		private void InitBuffer()
		{
			m_buffer = new Buffer(BUFFER_FILENAME, m_config, m_adapter);
			// The constructor already tried to send. This has an effect only if no request is in
			// flight.
			m_buffer.KickQueue();
		}

		private void KillBuffer()
		{ 
			if(m_buffer != null)
			{
				m_buffer.Persist();
				m_buffer = null;
			}
		}

		private void InitAdapter()
		{
			if(m_mode == Mode.DEBUG)
			{
				Debug.Log("[GA] Initializing scene adapter.");
			}

			// A plain C# class cannot run coroutines or receive Unity messages, so a GameObject
			// with SceneAdapter hosts both.
			m_object = new GameObject("_brasabex");
			m_adapter = m_object.AddComponent<SceneAdapter>();
			m_adapter.Configurate(m_mode).AddListeners(OnApplicationPause, OnApplicationQuit);
		}



		private void DestroyAdapter()
		{
			if(m_mode == Mode.DEBUG)
			{
				Debug.Log("[GA] Destroying scene adapter.");
			}

			// Listeners are cleared first, so no pause or quit callback reaches this instance
			// while the object is being destroyed.
			m_adapter.RemoveListeners ();
			GameObject.Destroy(m_object);
		}
		}
}
