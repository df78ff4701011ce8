/*
 * Plain record serialized to JSON as one analytics event: EventFactory fills it, and Buffer queues
 * and stores it.
 */
using System.Collections.Generic;

namespace BrasaBex
{
	public class Event
	{
		public long t;
		public string u;
		public string a;
		public string e;

		public Dictionary<string, string> s; //session
		public Dictionary<string, string> d; //event details
		public Dictionary<string, string> p; //payload
	}
}
