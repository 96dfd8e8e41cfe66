/*
 * Draws a movable bookmark on the move-history slider. SetMark stores the current move position.
 * Every game change hides the mark if history shrinks below it and places it along the slider at
 * its share of the total history length. GoTo returns the game to the marked move.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mark : MonoBehaviour {
	public game g;
	public int position;
	public RectTransform child,me,slider;

	public RefAudioClip clip_mark,clip_goto;
	void OnEnable(){
		position = -1;
		g.onChanged += updateMe;
		updateMe ();
	}
	void OnDisable(){
		g.onChanged -= updateMe;
	}
	private void updateMe(){
		if (g.stackPosition + g.stackForwardPosition < position){
			position = -1;
		}
		child.gameObject.SetActive (position != -1);
		float a = (float)position/(g.stackPosition + g.stackForwardPosition);
		const float width = 80;
		const float left = 45-width/2;
		const float right = 100-width/2;
		// The room left for travel between the fixed margins; position 0 sits at the left margin.
		float together = slider.rect.width-(left+right+width);
		if (g.stackPosition + g.stackForwardPosition == 0){
			me.offsetMin = new Vector2(left,me.offsetMin.y);
			me.offsetMax = new Vector2(left+width,me.offsetMax.y);
		}else{
			me.offsetMin = new Vector2 (left+a*together,me.offsetMin.y);
			me.offsetMax = new Vector2(left+a*together+width,me.offsetMax.y);
		}
	}
	public void GoTo(){
		g.GoToMove (position);
		g.updateSliderPosition ();
	}
	public void SetMark(){
		position = g.stackPosition;
		updateMe ();
	}
}
