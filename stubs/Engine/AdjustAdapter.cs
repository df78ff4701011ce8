// Stand-in for the Adjust ad-attribution SDK adapter (not available here): Start only logs that it ran.
using UnityEngine;

public static class AdjustAdapter
{
	public static void Start()
	{
		Debug.Log("[Adjust] Start (stand-in)");
	}
}
