using UnityEngine;

/// <summary>
/// Slides tomove by its own width to the left or right, with a 0.2 second eased slide that starts
/// 4.5 seconds after enable.
/// </summary>
public class MoveLeftRight3Sec:MonoBehaviour
{
	bool showm;
	public bool left;
	public RectTransform tomove;
	
	public float st;
	public float f;
	public void OnEnable()
	{
		st=Time.time-(showm?4.5f:0); 
		setMove(0f);
	}
	/// <summary>
	/// Eases from 0 to 1 over 0.2 seconds once 4.5 seconds have passed since st; for example 0.1 s
	/// in gives 0.5 squared, 0.25.
	/// </summary>
	float gt{get{var u=Mathf.Clamp01(5.0f*(Time.time-st-4.5f));return u*u;}}
	void LateUpdate()
	{
		setMove(gt);
	}
	public void show()
	{
		if(showm)return;
		showm=true;
		st=Time.time-4.5f;
		setMove(gt);
	}
	
	public void hide()
	{
		if(!showm)return;
		showm=false;
		// Backdates st so the slide back starts at the current offset, without a wait or a jump.
		st=Time.time-4.5f-Mathf.Sqrt(1-gt)/5f;
		setMove(gt);
	}
	
	public void setMove(float f)
	{
		this.f=f;
		// When shown the offset is reversed, so progress 1 leaves the panel in place.
		if(showm)f=1-f;
		var w=tomove.rect.width;
		var wx=w*f*(left?-1:1);
		tomove.offsetMin=new Vector2(wx,0f);
		tomove.offsetMax=new Vector2(wx,0f);
	}
}
