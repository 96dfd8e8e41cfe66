/*
 * Fills an image according to how far the current time lies between two stored date-times, and the
 * fill shrinks over time when reverse is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class imageFilledTimePref : MonoBehaviour {
	public Image img;
	public ScriptFieldPlayerPreferenceDateTime countSince;
	public ScriptFieldPlayerPreferenceDateTime countEnd;
	public bool reverse=true;
	void Start(){
		// Falls back to the Image on the same object when none is assigned.
		if (img == null)
			img = GetComponent<Image> ();
	}
	void LateUpdate () {
		int secondElapsedTotal = (int)(DateTime.Now - countSince.f.val).TotalSeconds;
		int totalInterval = (int)(countEnd.f.val - countSince.f.val).TotalSeconds;
		// Both spans are truncated to whole seconds; with since at 0s, end at 100s and now at 25s
		// the ratio is 0.25, which reverse turns into 0.75, and times outside the range clamp to 0
		// or 1.
		img.fillAmount = Mathf.Clamp01(reverse?1f-(float)secondElapsedTotal/totalInterval:((float)secondElapsedTotal/totalInterval));

	}
}
