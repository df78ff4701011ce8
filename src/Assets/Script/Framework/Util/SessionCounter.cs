/*
 * Numbers app sessions in a DictionaryFile, treating a start within 600 time units of the last
 * recorded end as the same session. The constructor stores an incremented number only when that
 * gap is exceeded. EndSession or Kill records the end time that the next construction compares
 * against.
 */
namespace Assets.Script.Framework.Util
{
	public class SessionCounter
	{
		private const string SESSION_NUMBER_KEY = "_sessionNumber";
		private const string LAST_SESSION_ENDTIME = "_lastSessionEndtime";
		private const long IS_NEW_SESSION_AFTER_SECS = 600L;

		private long _sessionNumber;
		private DictionaryFile _persistence;

		public SessionCounter(DictionaryFile persist)
		{
			_persistence = persist;

			if (IsAdjacentSession())
			{
				_sessionNumber = _persistence.GetLong(SESSION_NUMBER_KEY, 0);
			}
			else
			{
				_sessionNumber = _persistence.GetLong(SESSION_NUMBER_KEY, 0) + 1;
				_persistence.SetLong(SESSION_NUMBER_KEY, _sessionNumber, true);
			}
		}

		private bool IsAdjacentSession()
		{
			var lastSessionEndTime = _persistence.GetLong(LAST_SESSION_ENDTIME, 0);
			// Example: a stored end of 1000 and a time of 1500 give 500 < 600, so the number is
			// kept; a time of 1700 gives 700, so a new number is saved. When no end time is
			// stored, 0 is used.
			return global::Util.GetTime() - lastSessionEndTime < IS_NEW_SESSION_AFTER_SECS;
		}

		public long SessionNumber
		{
			get { return _sessionNumber; }
		}

		public void EndSession()
		{
			var currentTime = global::Util.GetTime();
			_persistence.SetLong(LAST_SESSION_ENDTIME, currentTime, true);
		}

		public void Kill()
		{
			EndSession();
			// After Kill the persistence reference is gone, so EndSession must not be called
			// again.
			_persistence = null;
		}
	}
}
