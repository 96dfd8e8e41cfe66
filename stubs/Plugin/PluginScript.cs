// Stand-in for the maker's plugin: its scene object PluginScript (achievements, interstitial ads, event tracking, prices) and its analytics layer CommonAnalytics.
using System.Collections.Generic;
using UnityEngine;

public class PluginScript : MonoBehaviour {
	static PluginScript instance;
	public static PluginScript Instance { get { if (!instance) instance = FindObjectOfType<PluginScript>(); return instance; } }
	public string packageName;
	public List<string> events = new List<string>();
	public List<string> achievements = new List<string>();
	public event System.Action<string,string> InAppPrice = delegate {};

	public void track(string ev) {
		events.Add(ev);
		Debug.Log("Track: " + ev);
	}
	public void submitAchievement(string id) {
		achievements.Add(id);
		Debug.Log("Achievement: " + id);
	}
	public void InterstitielShow() {
		Debug.Log("Interstitial ad shown");
	}
	internal void priceLoaded(string id, string price) {
		InAppPrice(id, price);
	}
}

public static class CommonAnalytics {
	public interface LevelIdentifier {
		string analystring();
	}
	public enum T { HomeSettings }

	static void send(string ev) {
		PluginScript.Instance.track(ev);
	}
	public static void Track(T t) { send("Home/" + t); }
	public static void TrackPlay() { send("Home/Play"); }
	public static void TrackPause(LevelIdentifier l) { send("Pause/" + l.analystring()); }
	public static void TrackPauseResume(LevelIdentifier l) { send("PauseResume/" + l.analystring()); }
	public static void TrackPauseHome(LevelIdentifier l) { send("PauseHome/" + l.analystring()); }
	public static void TrackPauseRetry(LevelIdentifier l) { send("PauseRetry/" + l.analystring()); }
	public static void TrackNewGame(LevelIdentifier l) { send("NewGame/" + l.analystring()); }
	public static void TrackGameOverHome(LevelIdentifier l) { send("GameOverHome/" + l.analystring()); }
	public static void TrackGoodJob(LevelIdentifier l) { send("GoodJob/" + l.analystring()); }
	public static void TrackGameOver(LevelIdentifier l) { send("GameOver/" + l.analystring()); }
	public static void TrackHomeToQuit() { send("Home/Quit"); }
	public static void TrackQuitYes() { send("Quit/Yes"); }
	public static void TrackQuitNo() { send("Quit/No"); }
	public static void ShowAsk4RateIngame() { send("Ask4Rate/Ingame"); }
	public static void TrackTryBuy(string id) { send("Buy/Try/" + id); }
	public static void TrackBuyOk(string id) { send("Buy/Ok/" + id); }
	public static void TrackBuyFail(string id) { send("Buy/Fail/" + id); }
}
