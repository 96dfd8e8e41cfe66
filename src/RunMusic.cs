/*
 * Starts the configured music loop in Start and stops or restarts it through Pause and Resume,
 * each ignored when already in that state. Setting stop causes one Pause on the next Update.
 */
using UnityEngine;

public class RunMusic : MonoBehaviour 
{
	public RefAudioClip music;
	AudioClipConfig acc;
	public bool paused;
	public bool stop;
	public static RunMusic instance{
		get
		{
			return FindObjectOfType<RunMusic>(); 
		}
	}
	void Start () 
	{
		acc=SoundEventManager.I.findcfg(music);
		SoundEventManager.I.PlayLoop(acc,0,0);
	}
	public void Resume () 
	{
		if(!paused)
			return;
		paused=false;
		SoundEventManager.I.PlayLoop(acc,0,0);
	}
	public void Pause()
	{
		if(paused)
			return;
		paused=true;
		SoundEventManager.I.StopLoopNow(acc,1);
	}
	public void Update()
	{
		if(stop)
		{
			Pause();
			stop=false;
		}
	}
	
}
