using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// The engine stand-in is one per process: each test gets a fresh scene from the start's own
/// code, in a saved-data folder of its own.
/// </summary>
public abstract class Fixture {
	protected string data;

	/// <summary>
	/// Starts the game on a new saved-data folder; prefs are written there before the start.
	/// </summary>
	protected void Launch(params (string key, int value)[] prefs) {
		data = Path.Combine (Path.GetTempPath (), "gametest-" + Guid.NewGuid ().ToString ("N"));
		Environment.SetEnvironmentVariable ("GAME_DATA", data);
		Engine.Reset ();
		VideoReward.Instance.ready = true;
		InAppRef.answerPaid = false;
		AndroidPlugin.GameServices.signedIn = false;
		UIBack.lastFakePause = DateTime.MinValue;
		foreach (var p in prefs) {
			PlayerPrefs.SetInt (p.key, p.value);
		}
		Host.Start ();
	}

	/// <summary>
	/// A player past the tutorial and the first free level, at home.
	/// </summary>
	protected void LaunchPlayer() {
		Launch (("tutoDone", 1), ("countGoodJob", 2));
	}

	/// <summary>
	/// Quits (saving the preferences) and starts the game again on the same folder.
	/// </summary>
	protected void Restart() {
		PlayerPrefs.Save ();
		Engine.Reset ();
		Host.Start ();
	}

	protected static string Do(params string[] commands) {
		string o = "";
		foreach (var c in commands) {
			o += Host.Do (c);
		}
		return o;
	}

	protected static T Find<T>() where T : UnityEngine.Object {
		return UnityEngine.Object.FindObjectOfType<T> ();
	}

	protected static game G {
		get { return Find<game> (); }
	}

	/// <summary>
	/// Taps every free cell until the board shows the solution; skip leaves that many cells wrong.
	/// </summary>
	protected static void Solve(int skip = 0) {
		var g = G;
		for (int y = 0; y < g.sy; y++) {
			for (int x = 0; x < g.sx; x++) {
				var c = g.cells [x, y];
				if (c.locked || c.state == c.solution) {
					continue;
				}
				if (skip-- > 0) {
					continue;
				}
				while (c.state != c.solution) {
					Do ("tap " + x + "," + y);
				}
			}
		}
	}
}
