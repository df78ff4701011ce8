/*
 * Initializes the Facebook SDK when the provider starts; Destroy does nothing.
 */
using UnityEngine;
using Facebook.Unity;

public class FacebookManager : Provider
{             
	public FacebookManager ()
	{
	}
    public void Start()
    {
        FB.Init();
    }

    public void Destroy()
    {
    }

}
