// The start: loads the scene, runs the frame loop and takes the player's taps as typed commands.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public static class Host {
	static GameObject root;
	static bool quit;

	public static void Main() {
		Start ();
		Application.quitting += () => quit = true;
		string line;
		while ((line = Console.ReadLine ()) != null && line.Trim () != "quit" && !quit) {
			Console.Write (Do (line));
		}
		PlayerPrefs.Save ();
	}

	public static void Start() {
		root = Scene.Load ();
	}

	/// <summary>
	/// Runs one typed command and returns what it prints.
	/// </summary>
	public static string Do(string line) {
		var w = line.Trim ().Split (' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) {
			return "";
		}
		switch (w [0]) {
		case "show":
			return Show ();
		case "tap":
			if (w.Length < 2) {
				break;
			}
			var b = Find<Button> (w [1], x => x.enabled && x.interactable);
			if (!b) {
				return "no button " + w [1] + " to tap\n";
			}
			var ab = b as AdvancedButton;
			string said = ab && ab.ui && ab.ui.inAnim ? "busy: the tap was ignored\n" : "";
			// As the engine's event system does, a handler's exception is logged and the game goes on.
			try {
				foreach (var h in b.GetComponents<IPointerDownHandler> ()) {
					h.OnPointerDown (new PointerEventData ());
				}
				b.OnPointerClick (new PointerEventData ());
			} catch (Exception e) {
				Debug.LogException (e);
			}
			Engine.Run (.1f);
			return said;
		case "slide":
			float v;
			if (w.Length < 3 || !float.TryParse (w [2], NumberStyles.Float, CultureInfo.InvariantCulture, out v)) {
				break;
			}
			var s = Find<Slider> (w [1], x => x.interactable);
			if (!s) {
				return "no slider " + w [1] + "\n";
			}
			s.value = v;
			Engine.Run (.1f);
			return "";
		case "wait":
			float secs;
			if (w.Length < 2 || !float.TryParse (w [1], NumberStyles.Float, CultureInfo.InvariantCulture, out secs)) {
				break;
			}
			Engine.Run (secs);
			return "";
		case "pause":
			Engine.ApplicationPause (true);
			PlayerPrefs.Save ();
			Engine.ApplicationPause (false);
			Engine.Run (.1f);
			return "";
		}
		return "commands: show, tap NAME, slide NAME VALUE, wait SECONDS, pause, quit\n";
	}

	static T Find<T>(string name, Func<T, bool> usable) where T : Component {
		return UnityEngine.Object.FindObjectsOfType<T> ().FirstOrDefault (x => x.name == name && usable (x));
	}

	/// <summary>
	/// The open screens, the shown texts, the buttons that can be tapped and the board: a cell is
	/// '.' to fill, '1', '2' or '#' blocked, followed by '!' for an error, '?' for a hint mark or
	/// '+' for a locked cell.
	/// </summary>
	public static string Show() {
		var o = new StringBuilder ();
		o.Append ("screens: " + string.Join (", ", root.GetComponentsInChildren<Pan> ().Select (p => p.name)) + "\n");
		foreach (var t in root.GetComponentsInChildren<Text> ().Where (t => t.enabled && t.text != "")) {
			o.Append (t.name + ": " + t.text + "\n");
		}
		o.Append ("buttons: " + string.Join (" ", root.GetComponentsInChildren<Button> ().Where (b => b.enabled && b.interactable && !b.GetComponent<Cell> ()).Select (b => b.name)) + "\n");
		o.Append ("sliders: " + string.Join (" ", root.GetComponentsInChildren<Slider> ().Where (b => b.interactable).Select (b => b.name + "=" + b.value)) + "\n");
		var g = root.GetComponentsInChildren<game> ().FirstOrDefault ();
		if (g && g.cells != null) {
			for (int y = 0; y < g.sy; y++) {
				for (int x = 0; x < g.sx; x++) {
					var c = g.cells [x, y];
					o.Append (c.state == Cell.State.Unknown ? '.' : (c.state == Cell.State.Blocked ? '#' : c.charState));
					o.Append (c.error ? '!' : (c.asked ? '?' : (c.locked ? '+' : ' ')));
				}
				o.Append ("\n");
			}
		}
		return o.ToString ();
	}
}
