using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A screen. Screens are kept in the order they were opened, for the back key.
/// </summary>
public class Pan : MonoBehaviour {
	public static List<Pan> opened = new List<Pan> ();
	public AdvancedButton back;
	public Pan from;

	void OnEnable() {
		from = opened.Count == 0 ? null : opened [opened.Count - 1];
		opened.Add (this);
	}

	void OnDisable() {
		opened.Remove (this);
	}
}
