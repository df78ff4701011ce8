// Stand-in for the Facebook.Unity sign-in SDK (not available here): Init only records that it ran.
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static void Init()
		{
			IsInitialized = true;
			Debug.Log("[FB] Init (stand-in)");
		}
	}
}
