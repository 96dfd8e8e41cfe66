using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A sound set in the scene, with its own volume factor.
/// </summary>
[Serializable]
public class RefAudioClip
{
	public AudioClip clip;
	public float volume=1;
}

/// <summary>
/// The AudioSource that plays one RefAudioClip. Its volume is the effects volume (the music
/// volume for RunMusic's clip) times the clip's factor, globalMulVolume and the current fade.
/// </summary>
public class AudioClipConfig
{
	public RefAudioClip r;
	public bool music;
	public AudioSource source;
	float mul=1,fade=1,fadeSpeed,fadeStart;
	public bool isPlaying{get{return source.isPlaying;}}
	public float globalMulVolume
	{
		get{return mul;}
		set
		{
			mul=value;
			apply();
		}
	}
	public void apply()
	{
		var p=Prefs.instance;
		source.volume=(music?p.volume_music.val:p.volume.val)*r.volume*mul*fade;
	}
	/// <summary>
	/// From game time start, fades up to full or down to silence (then stops) at one full volume
	/// per the given seconds; 0 seconds does it at once.
	/// </summary>
	public void fadeTo(bool up,float seconds,float start)
	{
		fadeSpeed=seconds>0?(up?1:-1)/seconds:0;
		fadeStart=start;
		if(seconds<=0)
		{
			fade=up?1:0;
			if(!up)
				source.Stop();
		}
		apply();
	}
	public void update()
	{
		if(fadeSpeed==0||Time.time<fadeStart)
			return;
		fade=Mathf.Clamp01(fade+fadeSpeed*Time.deltaTime);
		if(fade==0)
			source.Stop();
		if(fade==0||fade==1)
			fadeSpeed=0;
		apply();
	}
}

/// <summary>
/// Plays the game's sounds: effects at Prefs.volume, the music at Prefs.volume_music,
/// following changes of both.
/// </summary>
public class SoundEventManager:MonoBehaviour
{
	static SoundEventManager i_;
	public static SoundEventManager I
	{
		get
		{
			if(!i_)
				i_=FindObjectOfType<SoundEventManager>();
			return i_;
		}
	}
	Dictionary<RefAudioClip,AudioClipConfig> cfgs=new Dictionary<RefAudioClip,AudioClipConfig>();
	void Start()
	{
		Prefs.instance.volume.onchange+=applyAll;
		Prefs.instance.volume_music.onchange+=applyAll;
	}
	void applyAll(float v)
	{
		foreach(var c in cfgs.Values)
			c.apply();
	}
	void Update()
	{
		foreach(var c in cfgs.Values)
			c.update();
	}
	public AudioClipConfig findcfg(RefAudioClip r)
	{
		AudioClipConfig c;
		if(!cfgs.TryGetValue(r,out c))
		{
			var m=RunMusic.instance;
			c=new AudioClipConfig{r=r,music=m&&r==m.music,source=gameObject.AddComponent<AudioSource>()};
			c.source.clip=r.clip;
			cfgs[r]=c;
		}
		return c;
	}
	/// <summary>
	/// Plays the effect once after delay seconds, restarting it if it was playing.
	/// </summary>
	public void Play(RefAudioClip r,float delay=0)
	{
		var c=findcfg(r);
		c.source.loop=false;
		c.fadeTo(true,0,0);
		c.source.PlayDelayed(delay);
	}
	/// <summary>
	/// Loops the sound, starting after delay seconds and fading in from silence over fadeIn
	/// seconds (0: at full volume). A loop still playing (even fading out) goes on from where it is.
	/// </summary>
	public void PlayLoop(AudioClipConfig c,float delay=0,float fadeIn=0)
	{
		if(!(c.source.isPlaying&&c.source.loop))
		{
			c.source.loop=true;
			c.fadeTo(false,0,0);
			c.source.PlayDelayed(delay);
		}
		c.fadeTo(true,fadeIn,Time.time+delay);
	}
	/// <summary>
	/// Fades the loop out over fade seconds, then stops it.
	/// </summary>
	public void StopLoopNow(AudioClipConfig c,float fade)
	{
		c.fadeTo(false,fade,Time.time);
	}
}
