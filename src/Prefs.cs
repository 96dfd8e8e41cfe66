/*
 * Holds the game's stored settings and counters as player-preference fields and acts on them. It
 * gates and extends the timed show-mistakes feature, and swaps themes by copying sprites and text
 * styles into the shared "Current" theme. It also schedules the gift notification and picks random
 * rewards. The static instance finds the component and runs Awake on first use, so access before
 * Unity calls Awake still initializes it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[Serializable]
public class PreferenceTheme
	:PlayerPreferenceEnum<Themes>
{

}
[Serializable]
public class ThemesConf
{
	public string name;
	public List<SpriteConf> sprites;
	public List<TextStyle> texts;
}
[Serializable]
public class ScriptFieldThemePref
	:ScriptField<PreferenceTheme>
{

}
#pragma warning disable 649


public class Prefs
	:MonoBehaviour
{
	/// <summary>
	/// show_mistakes stays free while countGoodJob is at most this value.
	/// </summary>
	public const int free_show_mistakes=1;
	public const int nminuts_gift_grid=2*60;
		
	public PlayerPreference pressed_load_game;
	public PlayerPreferenceBool actionreward_facebook;
	public PlayerPreferenceBool actionreward_share;
	public PlayerPreferenceBool actionreward_othergames;
	public PlayerPreferenceBool actionreward_appofday;
	public PlayerPreferenceBool error_daily;

	public PlayerPreferenceTransaction count_see_solution,count_hint;
	public PlayerPreferenceString dayLevelSaved;
	public PlayerPreference lastgiftLevel;
	public List<ThemesConf> themes;

	public PlayerPreferenceDateTime time_show_mistakes,time_show_mistakes_end;
	public PlayerPreferenceDateTime time_gift_grid,time_gift_grid_next;

	public PlayerPreference 
		experience_lvl,
		experience_delta,
		countHint,countHelp,countGoodJob,countReset
	;

	public TranslatedString show_video_mistakes;
	public GameObject shop;
	public void OnShowMistakes()
	{
		// The default grant is 7200 seconds, two hours.
		OnShowMistakes(60*60*2);
	}
	public DateTime EndShowMistakes()
	{
		return time_show_mistakes_end.val;
	}
	public void OnShowMistakes(int nseconds)
	{
		// This only extends: a grant that would end before the current end time leaves both times
		// unchanged.
		if(System.DateTime.Now.AddSeconds(nseconds)>EndShowMistakes())
		{
			time_show_mistakes.val=System.DateTime.Now;
			time_show_mistakes_end.val=System.DateTime.Now.AddSeconds(nseconds);
		}
	}
	/// <summary>
	/// Adds to the remaining time while the window is open, otherwise starts a new window from now;
	/// 30 minutes left plus 3600 seconds gives 90 minutes.
	/// </summary>
	public void OnAddShowMistakes(int nseconds)
	{
		time_show_mistakes.val=System.DateTime.Now;
		if(time_show_mistakes_end.val>System.DateTime.Now)
		{
			time_show_mistakes_end.val=time_show_mistakes_end.val.AddSeconds(nseconds);
		}
		else
		{
			time_show_mistakes_end.val=System.DateTime.Now.AddSeconds(nseconds);
		}
	}
	/// <summary>
	/// Does nothing while the feature is still free. With no rewarded video ready it opens the
	/// shop, except on Amazon, where it just returns; otherwise OnShowMistakes is passed as the
	/// video's callback.
	/// </summary>
	public void OnShowMistakes_video()
	{
		if(countGoodJob.val<=free_show_mistakes)
			return;
		if(!VideoReward.Instance.IsReady())
		{
			if(AndroidPlugin.Core.IsAmazon())
				return;
			shop.SetActive(true);
		}
		else
		{
			videoproxy.instance.show(
				OnShowMistakes,
				show_video_mistakes
			);
		}
	}
	public bool show_mistakes
	{
		get
		{
			return countGoodJob.val<=free_show_mistakes || DateTime.Now<time_show_mistakes_end.val;
		}
	}
	/// <summary>
	/// True only when the feature is no longer free and the paid window ends within the next five
	/// minutes.
	/// </summary>
	public bool show_mistakes_warn
	{
		get
		{
			return countGoodJob.val>free_show_mistakes && show_mistakes && System.DateTime.Now.AddMinutes(5)>=time_show_mistakes_end.val;
		}
	}
	public PlayerPreference level_number,last_good_level_number;
	public PlayerPreferenceBool autoHelp;
	public PlayerPreferenceBool tutoDone;
	public PlayerPreferenceBool notifications_available;
	public PlayerPreference lastlvl;
	public PlayerPreferenceFloat lastlvl_time;
	public PlayerPreferenceString lastsaved;
	public PlayerPreference lastlvlWeek;
	public PlayerPreferenceString lastsavedWeek;
	public PlayerPreferenceArrayBool levelsLoaded;

	public PlayerPreferenceFloat volume;
	public PlayerPreferenceFloat volume_music;
	public PlayerPreferenceBool firstSignedin;
	public PreferenceTheme theme;
	public PlayerPreferenceArrayDateTime grids_week_date,grids_week_date_start;
	public PlayerPreferenceDateTime lastTimeRunWeek;
	public PlayerPreferenceFloat runWeek_time;
	public PlayerPreferenceArrayInt week_day_of_record;
	public PlayerPreferenceArrayInt week_record;
	public Pan ui_home;
	public Pan[] ui_tuto;

	public TranslatedString new_gift_grid;
	static Prefs instance_;
	/// <summary>
	/// Caches the found component and returns null when the scene has none; Awake runs here if it
	/// has not yet run.
	/// </summary>
	public static Prefs instance
	{
		get
		{
			if(!instance_)
				instance_=FindObjectOfType<Prefs>();
			if(!instance_)
				return null;
			if(!instance_.initialized)
				instance_.Awake();
			return instance_;
		}
	}
	public void RedoTuto()
	{
		tutoDone.val=false;
	}
	public void setVolume(float f)
	{
		volume.val=f;
	}
	public void setVolumeMusic(float f)
	{
		volume_music.val=f;
	}
	bool initialized=false;
	/// <summary>
	/// The initialized guard matters because the instance getter may already have called Awake.
	/// </summary>
	public void Awake()
	{
		if(initialized)
			return;
		initialized=true;
		countGoodJob.onchange+=(int i)=>{Debug.LogError("COUNT GOODJOB "+i);};
		// A player with any good job counted is treated as past the tutorial.
		if(!tutoDone.val&& countGoodJob.val>0)
			tutoDone.val=true;
		// Signs in to game services once, the first time the tutorial is done, except on Amazon.
		if(tutoDone.val && !firstSignedin.val)
		{
			firstSignedin.val=true;
			if(!AndroidPlugin.Core.IsAmazon())
				AndroidPlugin.GameServices.signIn();
		}
		theme.onchange+=changeTheme;
		if(Application.isPlaying)
		{
			changeTheme(theme.val);
			// With zero good jobs the tutorial panels start; otherwise the home panel opens.
			if(countGoodJob.val==0)
			{
				Levels.instance.runTuto();
				foreach(var p in ui_tuto)
					p.gameObject.SetActive(true);
			}
			else
			{
				ui_home.gameObject.SetActive(true);
			}
		}
		// The gift notification is rescheduled whenever its time changes and when notifications
		// are switched back on; switching them off clears pending ones.
		time_gift_grid_next.onchange+=SetNotifGift;
		SetNotifGift(time_gift_grid_next.val);
		if(!notifications_available.val)
			LocalNotif.I.clear();
		notifications_available.onchange+=b=>
		{
			if(b)
				SetNotifGift(time_gift_grid_next.val);
			else
				LocalNotif.I.clear();
		};
	}
	/// <summary>
	/// Clears all local notifications before adding the gift one, so only this one is pending
	/// afterwards.
	/// </summary>
	public void SetNotifGift(DateTime d)
	{
		if(notifications_available.val)
		{
			LocalNotif.I.clear();
			LocalNotif.I.addNotif(new NotifParams(d,new_gift_grid.str,"notif_grid"));
		}
	}
	public ThemesConf findTheme(string s)
	{
		// Case-insensitive name match that returns null when no theme matches.
		return themes.Find(x=>x.name.ToLower()==s.ToLower());
	}
	void changeTheme(Themes t)
	{
		var newTheme=findTheme(t.ToString());
		apply(newTheme);
	}
	/// <summary>
	/// Copies values into the entries of the "Current" theme rather than replacing them, so
	/// components bound to those entries refresh through OnChange. Entries missing from the new
	/// theme are logged and keep their old values.
	/// </summary>
	public void apply(ThemesConf newTheme)
	{
		var currentTheme=findTheme("Current");
		foreach(var sprite in currentTheme.sprites)
		{
			var newSprite=newTheme.sprites.Find(x=>x.name==sprite.name);
			if(newSprite==null)
			{
				Debug.LogError("missing asset "+sprite.name);
				continue;
			}
			sprite.s=newSprite.s;
			sprite.c=newSprite.c;
			sprite.OnChange();//fire event to notify all components
		}
		foreach(var text in currentTheme.texts)
		{
			var newText=newTheme.texts.Find(x=>x.name==text.name);
			if(newText==null)
			{
				Debug.LogError("missing asset "+text.name);
				continue;
			}
			text.font=newText.font;
			text.fontStyle=newText.fontStyle;
			text.fontSize=newText.fontSize;
			text.textAnchor=newText.textAnchor;
			text.textColor=newText.textColor;
			text.enableShadow=newText.enableShadow;
			text.shadowColor=newText.shadowColor;
			text.shadowDistanceX=newText.shadowDistanceX;
			text.shadowDistanceY=newText.shadowDistanceY;
			text.enableOutline=newText.enableOutline;
			text.outlineColor=newText.outlineColor;
			text.outlineDistanceX=newText.outlineDistanceX;
			text.outlineDistanceY=newText.outlineDistanceY;
			text.OnChange();//fire event to notify all components
		}
	}
	/// <summary>
	/// A coroutine that calls act with a at once, then each frame with the linear value for the
	/// current time, and with b once time passes endTime. For example, 0 to 10 over 2..4 s gives 5
	/// at time 3. An empty or reversed span calls b right away.
	/// </summary>
	public static System.Collections.IEnumerator Lerp(float startTime,float endTime,float a,float b, System.Action<float> act)
    {
		act(a);
        if(endTime<=startTime)
        {
			act(b);
			yield break;			
        }
		while(true)
		{
			yield return 0;
			var dt=(Time.time-startTime)/(endTime-startTime);
			if(dt>1)
			{
				act(b);
				break;
			}
			dt=Mathf.Clamp01(dt);
			var value=a+dt*(b-a);
			act(value);
		}
	}
	/// <summary>
	/// Picks one reward among hint, show-mistakes and solution, weighted 0.7/0.15/0.1 among those
	/// still allowed, runs it and returns true. When none is allowed it shows the full message and
	/// returns false.
	/// </summary>
	public bool recompense(){
		int count_conditions=10;
		bool[] conditions=new bool[3];
		
		System.Action[] actions=new System.Action[3];

		float[] percents=new float[3]{0.7f, 0.15f, 0.1f};

		if(instance.count_hint.val<count_conditions)
			conditions[0]=true;
		var n=System.DateTime.Now;
		var a2=n.AddHours(2);
		// Show-mistakes is allowed when a fresh two-hour grant would end more than ten minutes
		// after the current end.
		if(a2.AddMinutes(-10)>(instance.EndShowMistakes()))
			conditions[1]=true;
		if(instance.count_see_solution.val<count_conditions)
			conditions[2]=true;

		actions[0]=()=>{
			instance.count_hint.val++;
			FishScroll.Instance.ShowHint(1);
		};
		actions[1]=()=>{
			instance.OnShowMistakes();
			FishScroll.Instance.ShowShowMistakes(2);
		};
		actions[2]=()=>{
			instance.count_see_solution.val++;
			FishScroll.Instance.ShowSolution(1);
		};
		//remove conditions false
		var conditions_list=new List<bool>(conditions);
		var percents_list=new List<float>(percents);
		var actions_list=new List<System.Action>(actions);
		for(int i=conditions_list.Count-1;i>=0;i--)
		{
			if(!conditions_list[i])
			{
				conditions_list.RemoveAt(i);
				percents_list.RemoveAt(i);
				actions_list.RemoveAt(i);
			}
		}
		if(percents_list.Count==0)
		{
			FishScroll.Instance.ShowFull();
			return false;
		}
		float sum=0;
		for(int i=percents_list.Count-1;i>=0;i--)
		{
			sum+=percents_list[i];
		}
		// Renormalizes the weights over the remaining options; if only hint and solution remain,
		// 0.7 and 0.1 become 0.875 and 0.125.
		for(int i=percents_list.Count-1;i>=0;i--)
		{
			percents_list[i]/=sum;
		}
		// Walks the cumulative weights: if r falls below an option's weight that option runs,
		// otherwise the weight is subtracted and the next is tried.
		var r=UnityEngine.Random.value;
		for(int i=0;i<percents_list.Count;i++)
		{
			if(percents_list[i]>r)
			{
				actions_list[i]();
				return true;
			}
			r-=percents_list[i];
		}
		return false;
	}
}
