/*
 * Forwards UI events such as home, settings, pause, retry and quit presses to CommonAnalytics.
 * Events about a level pass the bound game's identifier. The two static methods record new and
 * resumed games for a given level and need no instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyTracker:MonoBehaviour
{
	public game g;
	public void HomeSettings()
	{
		CommonAnalytics.Track(CommonAnalytics.T.HomeSettings);
	}
	public void HomePlay()
	{
		CommonAnalytics.TrackPlay();
	}
	public void OnPause()
	{
		CommonAnalytics.TrackPause(g.identifier);
	}
	public void OnUnPause()
	{
		CommonAnalytics.TrackPauseResume(g.identifier);
	}
	public void OnPauseHome()
	{
		CommonAnalytics.TrackPauseHome(g.identifier);
	}
	public void OnPauseRetry()
	{
		CommonAnalytics.TrackPauseRetry(g.identifier);
	}
	public static void TrackNewGame(CommonAnalytics.LevelIdentifier level)
	{
		CommonAnalytics.TrackNewGame(level);
	}
	public static void TrackResumeGame(CommonAnalytics.LevelIdentifier level)
	{
		// Resume events bypass CommonAnalytics and go straight to the plugin tracker, under
		// "Resume/" followed by the level's analystring.
		PluginScript.Instance.track("Resume/"+level.analystring());
	}
	public void TrackGameOverHome()
	{
		CommonAnalytics.TrackGameOverHome(g.identifier);
	}
	public void TrackHomeToQuit()
	{
		CommonAnalytics.TrackHomeToQuit();
	}
	public void TrackQuitYes()
	{
		CommonAnalytics.TrackQuitYes();
	}
	public void TrackQuitNo()
	{
		CommonAnalytics.TrackQuitNo();
	}
	
}
