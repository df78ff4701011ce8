/*
 * Keeps an ordered queue of analytics events and sends them one at a time, oldest first, keeping
 * each event until the server accepts it. The constructor reads events saved by an earlier run
 * from an encrypted file under the app's persistent data path, one JSON event per line, and then
 * starts sending. Send appends an event and KickQueue retries. A success removes the head and
 * moves on to the next event, while a failure leaves the head in place. Persist writes the whole
 * queue back, including any event still in flight.
 */
using System;
using Newtonsoft.Json;
using BrasaBex.Lib.File;
using Assets.Script.Framework.Util.File;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;




namespace BrasaBex
{
	
	public class Buffer
	{
		private static readonly String encryptionkey = "00000000000000000000000000000000";
		private static readonly byte[] encryptioniv = { 0x03, 0x04, 0x01, 0x02, 0x02, 0x00, 0x04, 0x03, 0x0c, 0x21, 0x11, 0x0d, 0x2a, 0x17, 0x0b, 0x05 };

		private String m_filename;
		private List<Event> m_buffer = new List<Event>();
		/// <summary>
		/// True while a request for m_buffer[0] is outstanding, so at most one request is in flight
		/// and OnSuccess removes exactly the event that was sent.
		/// </summary>
		private bool m_isInProgress = false;
		private SceneAdapter m_adapter;
		private GAConfig m_config;

		public Buffer(string bufferFile, GAConfig config, SceneAdapter adapter)
		{
			m_filename = Application.persistentDataPath + "/" + bufferFile;
			m_adapter = adapter;
			m_config = config;

			LoadFromFile();
			SendFirstInQueue();
		}

		public void Send(Event anEvent)
		{
			m_buffer.Add(anEvent);
			SendFirstInQueue();
		}

		public void Persist()
		{
			WriteToFile();
		}

		/// <summary>
		/// Kicks the queue manually, there could've been a scenario where job did not get to be finished when the app is killed.
		/// </summary>
		public void KickQueue()
		{
			SendFirstInQueue();
		}

		private void SendFirstInQueue()
		{
			if(!m_isInProgress && m_buffer.Count > 0)
			{
				m_isInProgress = true;
				HTTPAdapter.SendEvent(m_adapter, m_config, m_buffer[0], OnSuccess, OnFailure);
			}
		}

		private void OnSuccess()
		{
			m_buffer.RemoveAt(0);
			m_isInProgress = false;
			SendFirstInQueue();
		}

		private void OnFailure()
		{
			// The event stays at the head and is not retried until the next Send or KickQueue.
			m_isInProgress = false;
		}

		private void LoadFromFile()
		{
			EncryptedLocalReader reader = null;
			try
			{
				reader = new EncryptedLocalReader(m_filename, encryptionkey, encryptioniv);
				String line = reader.ReadLine();
				while(line != null)
				{
					Event anEvent = JsonConvert.DeserializeObject<Event>(line);
					m_buffer.Add(anEvent);
					line = reader.ReadLine();
				}
			}
			catch(Exception e)
			{
				Debug.LogError("[GA, Buffer] Failed to load from buffer: " + e);
			}
			finally
			{
				if(reader != null)
				{
					reader.Close();
				}
			}
		}

		private void WriteToFile()
		{
			EncryptedLocalWriter writer = new EncryptedLocalWriter(m_filename, encryptionkey, encryptioniv);

			for(int i=0; i<m_buffer.Count; i++)
			{
				writer.WriteLine(JsonConvert.SerializeObject(m_buffer[i]) );
			}

			writer.Close();
		}
	}
}
