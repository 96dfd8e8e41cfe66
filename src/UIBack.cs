/*
 * When the app is paused, calls the UI's back-button handler unless lastFakePause was set less
 * than three seconds earlier.
 */
using UnityEngine;
using System;

public class UIBack : MonoBehaviour
{
	private static DateTime lastFakePause_;
	public static DateTime lastFakePause
	{
		get{ return lastFakePause_; }
		set{ lastFakePause_ = value;}
	}
	public void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			Debug.Log("TEST PAUSE "+DateTime.Now.AddSeconds(-3)+" -- "+lastFakePause+" -- "+(DateTime.Now.AddSeconds(-3) > lastFakePause));
			// Stamping lastFakePause just before a deliberate pause suppresses the back action.
			if (DateTime.Now.AddSeconds(-3) > lastFakePause)
				FindObjectOfType<UI>().OnBackButton();
		}
	}
}
