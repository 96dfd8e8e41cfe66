using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text look shared by many texts; OnChange tells them it changed.
/// </summary>
public class TextStyle:ScriptableObject
{
	public Font font;
	public FontStyle fontStyle;
	public int fontSize;
	public TextAnchor textAnchor;
	public Color textColor;
	public bool enableShadow;
	public Color shadowColor;
	public float shadowDistanceX,shadowDistanceY;
	public bool enableOutline;
	public Color outlineColor;
	public float outlineDistanceX,outlineDistanceY;
	public Action OnChange=()=>{};
}

/// <summary>
/// Shows textStyle on the Text from Start on and follows the style's changes.
/// </summary>
[RequireComponent(typeof(Text))]
public class TextStyleApply:MonoBehaviour
{
	public TextStyle textStyle;
	public Text text;
	TextStyle followed;
	Shadow shadow;
	Outline outline;
	void Awake()
	{
		if(!text)
			text=GetComponent<Text>();
	}
	void Start()
	{
		if(!textStyle)
			return;
		followed=textStyle;
		followed.OnChange+=changed;
		apply(textStyle);
	}
	void OnDestroy()
	{
		if(followed)
			followed.OnChange-=changed;
	}
	void changed()
	{
		apply(followed);
	}
	public void apply(TextStyle t)
	{
		text.font=t.font;
		text.fontStyle=t.fontStyle;
		text.fontSize=t.fontSize;
		text.alignment=t.textAnchor;
		text.color=t.textColor;
		shadow=effect(shadow,t.enableShadow,t.shadowColor,t.shadowDistanceX,t.shadowDistanceY);
		outline=effect(outline,t.enableOutline,t.outlineColor,t.outlineDistanceX,t.outlineDistanceY);
	}
	// The effect is added the first time the style enables it, and only disabled afterwards.
	E effect<E>(E e,bool on,Color c,float x,float y) where E:Shadow,new()
	{
		if(on&&!e)
			e=gameObject.AddComponent<E>();
		if(e)
		{
			e.enabled=on;
			e.effectColor=c;
			e.effectDistance=new Vector2(x,y);
		}
		return e;
	}
}
