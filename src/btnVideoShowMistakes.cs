/*
 * Drives the show-mistakes button. A countGoodJob listener swaps the timer text for a free label
 * below the threshold, and each frame sets the icon, clickability and slide state from Prefs and
 * the Tuto reference.
 */
using UnityEngine;

using UnityEngine.UI;


public class btnVideoShowMistakes : MonoBehaviour {
	public GameObject child;
	public SpriteConf img_ok;
	public SpriteConf img_nok;
	public SpriteConf img_warn;
	public SpriteConfApply spa;
	public MoveLeftRight3Sec mlr;
	public AdvancedButton btn;
	public TimerValue tv;
	public Tuto t;
	public TranslatedString free;
	public Font freefont;
	public Font monofont;
	void Awake () {
		Prefs.instance.countGoodJob.onchange += checkStatusCounter;
	}
	void OnEnable () {
		checkStatusCounter( Prefs.instance.countGoodJob.val );

	}
	void checkStatusCounter( int countgoodjob ) {
		// The label counts as free only while countGoodJob is at most free_show_mistakes and no
		// Tuto is set; the timer is disabled so it won't overwrite the label.
		if ( countgoodjob <= Prefs.free_show_mistakes && !t ) {
			tv.text.text = free.str;
			tv.enabled = false;
			tv.text.font = freefont;
		}
		else {
			tv.enabled = true;
			tv.text.font = monofont;
		}
	}
	void LateUpdate () {
		// The warn icon wins; otherwise ok shows when a tutorial is set or mistakes are already
		// shown.
		spa.conf = Prefs.instance.show_mistakes_warn ? img_warn :  (t || Prefs.instance.show_mistakes ? img_ok : img_nok);
		if ( btn )
			btn.interactable = !Prefs.instance.show_mistakes;

		if ( !t && !Prefs.instance.show_mistakes )
			mlr.show();
		else
			mlr.hide();
	}
}
