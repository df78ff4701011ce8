using Assets.Script.Framework.Util;

namespace BrasaBex
{
	/// <summary>
	/// One analytics session: its index is the SessionCounter's number, which stays the same when
	/// the app comes back within ten minutes of the last session's end.
	/// </summary>
	public class Session
	{
		private readonly SessionCounter m_counter;
		private readonly long m_startTime;

		public Session(DictionaryFile storage)
		{
			m_counter = new SessionCounter(storage);
			m_startTime = Util.GetTime();
		}

		public long GetIndex()
		{
			return m_counter.SessionNumber;
		}

		/// <summary>
		/// Seconds since this session began.
		/// </summary>
		public long GetSessionTime()
		{
			return Util.GetTime() - m_startTime;
		}

		public void EndSession()
		{
			m_counter.EndSession();
		}
	}
}
