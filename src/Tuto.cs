using UnityEngine;
using System;

/// <summary>
/// The tutorial: a small grid with every rule shown; winning it ends the tutorial.
/// </summary>
public class Tuto : MonoBehaviour {
	public game g;
	public DateTime step75TimeEnd;

	void OnEnable() {
		step75TimeEnd = DateTime.Now.AddSeconds (60 * 60 * 2);
		g.tuto = g.tuto_samenumber = g.tuto_align3 = g.tuto_samelines = true;
		g.OnWon = () => Levels.instance.endTutoAnim ();
		g.StartNewGame (-1, string.Empty, new Levels.LevelIdentifier ());
	}

	void OnDisable() {
		g.tuto = false;
	}
}
