/*
 * Each frame shows the time left until an end time, inserted in place of "%1$s" in the translated
 * template. The end time comes from the filled-image timer if set, else the tutorial, else
 * countEnd. When time has run out it either shows zeros or hides the text and the linked graphic.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TimerValue:MonoBehaviour
{
	public imageFilledTimePref iftp;
	public ScriptFieldPlayerPreferenceDateTime pref0;
	public ScriptFieldPlayerPreferenceDateTime countEnd;
	public TranslatedString toreplace;
	public MaskableGraphic todisable;
	public bool show_zero;
	public Tuto t;
	public Text text;
	public bool secondes=true;
	void LateUpdate()
	{
		DateTime t1;
		var toreplace_s=toreplace.str;
		// An empty template falls back to the bare placeholder, so only the time is shown.
		if(toreplace_s==string.Empty)
			toreplace_s="%1$s";
		if(iftp!=null)
		{
			t1=iftp.countEnd.f.val;
		}
		else
		if(t!=null)
		{
			t1=t.step75TimeEnd;
		}
		else
		{
			t1=countEnd.f.val;
		}
		var tt=t1-DateTime.Now;
		if(tt.TotalSeconds>0)
		{
			text.enabled=true;
			if(todisable)
				todisable.enabled=true;
			// The truncated TotalHours includes whole days; 1 day 2 hours 5 minutes shows
			// 26:05:00, or 26h05 without seconds.
			var h=(int)tt.TotalHours;
			// With seconds, the hours field is dropped under one hour; 4 minutes 9 seconds left
			// shows 04:09.
			if(secondes)
				text.text=toreplace_s.Replace("%1$s",
					h==0?tt.Minutes.ToString("D2")+":"+tt.Seconds.ToString("D2"):
						h.ToString("D2")+":"+tt.Minutes.ToString("D2")+":"+tt.Seconds.ToString("D2")
				);
			else
				text.text=toreplace_s.Replace("%1$s",
					h.ToString("D2")+"h"+tt.Minutes.ToString("D2")
				);
		}
		else
		{
			if(show_zero)
			{
				text.text=secondes?"00:00:00":"00:00";
				text.enabled=true;
				if(todisable)
					todisable.enabled=true;
			}
			else
			{
				text.enabled=false;
				if(todisable)
					todisable.enabled=false;
			}
		}
	}
}
