namespace BrasaBex
{
	/// <summary>
	/// Sent as c, i, l and r (EventFactory.GetEventTypeName).
	/// </summary>
	public enum EventType
	{
		EVENT,
		INSTALL,
		LOGIN,
		REVENUE
	}
}
