using UnityEngine;

/// <summary>
/// Screen animations and the back key.
/// </summary>
public class UI : MonoBehaviour {
	float animEnd;

	public bool inAnim {
		get { return Time.time < animEnd; }
	}

	public void animateFor(float seconds) {
		animEnd = Mathf.Max (animEnd, Time.time + seconds);
	}

	/// <summary>
	/// Works on the screen opened last: its back button when it has one (pause in a game, quit
	/// dialog at home), as a tap would when it is shown, else it closes and the screen it came
	/// from shows again.
	/// </summary>
	public void OnBackButton() {
		Pan.opened.RemoveAll (p => !p);
		if (Pan.opened.Count == 0) {
			return;
		}
		var top = Pan.opened [Pan.opened.Count - 1];
		if (top.back) {
			if (top.back.gameObject.activeInHierarchy && top.back.interactable) {
				top.back.OnClick.Invoke ();
			}
			return;
		}
		var from = top.from;
		top.gameObject.SetActive (false);
		if (from) {
			from.gameObject.SetActive (true);
		}
	}
}
