/*
 * A MonoBehaviour that links Unity's lifecycle to plain C# code. It runs coroutines for callers
 * that are not components and forwards application pause and quit messages to callbacks set by
 * AddListeners. Configurate returns the same instance so that AddListeners can be chained onto it.
 */
using System;
using UnityEngine;
using System.Collections;

namespace BrasaBex
{
	public class SceneAdapter : MonoBehaviour
	{
		private Mode m_mode;
		private Action<bool> m_onPause;
		private Action m_onApplicationQuit;

		public SceneAdapter Configurate(BrasaBex.Mode mode)
		{
			m_mode = mode;

			return this;
		}

		public void AddListeners(Action<bool> onPause, Action onApplicationQuit)
		{
			if(m_mode == Mode.DEBUG)
			{
				Debug.Log("[GA, SceneAdapter] Added listeners.");
			}

			m_onPause = onPause;
			m_onApplicationQuit = onApplicationQuit;
		}

		public void RemoveListeners()
		{
			if(m_mode == Mode.DEBUG)
			{
				Debug.Log("[GA, SceneAdapter] Removing listeners.");
			}

			m_onPause = null;
			m_onApplicationQuit = null;
		}

		public Coroutine AttachCoroutine(IEnumerator enumerator)
		{
			return this.StartCoroutine(enumerator);
		}

		void Start()
		{
			// Keeps the adapter, and the coroutines it runs, alive across scene loads.
			DontDestroyOnLoad(gameObject);
		}

		void OnApplicationPause(bool pauseState)
		{
			if(m_mode == Mode.DEBUG)
			{
				Debug.Log("[GA, SceneAdapter] Pause Received: " + pauseState);
			}

			// Listeners are absent before AddListeners and after RemoveListeners.
			if(m_onPause != null)
			{
				m_onPause(pauseState);
			}
		}

		void OnApplicationQuit()
		{
			if(m_mode == Mode.DEBUG)
			{
				Debug.Log("[GA, SceneAdapter] Quit Received.");
			}

			if(m_onApplicationQuit != null)
			{
				m_onApplicationQuit();
			}
		}
	}
}
