/*
 * Gives an AdvancedButton themed press feedback in place of its built-in transition. On press,
 * each SpriteConfApply on or under it switches to the same-named sprite of the "day-clicked"
 * theme, or to a darker colour, and text colours darken. Release or exit restores the current
 * confs and reapplies the text styles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AdvancedButton))]
public class SpriteConfButtonTransition
	:MonoBehaviour, 
	UnityEngine.EventSystems.IEventSystemHandler,
	UnityEngine.EventSystems.IPointerExitHandler,
	UnityEngine.EventSystems.IPointerDownHandler,
	UnityEngine.EventSystems.IPointerUpHandler
{
	public List<SpriteConfApply> spas;
	public List<TextStyleApply> spts;
	public AdvancedButton btn;
	ThemesConf clickedTheme;
	public void Start()
	{
		clickedTheme=Prefs.instance.findTheme("day-clicked");
		Debug.Log("clickedTheme = "+clickedTheme);
		btn=GetComponent<AdvancedButton>();
		// GetComponentsInChildren already includes this object, so its own components are added
		// only when missing.
		spas=new List<SpriteConfApply>(GetComponentsInChildren<SpriteConfApply>());
		{
			var x=GetComponent<SpriteConfApply>();
			if(x&&!spas.Contains(x))spas.Add(x);
		}
		spts=new List<TextStyleApply>(GetComponentsInChildren<TextStyleApply>());
		{
			var x=GetComponent<TextStyleApply>();
			if(x&&!spts.Contains(x))spts.Add(x);
		}
		// Turns off the button's built-in transition so that only the changes below affect its
		// look.
		btn.transition=Selectable.Transition.None;
	}
	public bool down,enter;
	public void OnPointerExit (UnityEngine.EventSystems.PointerEventData eventData)
	{
		enter=false;
		foreach(var spa in spas)
		{
			if(spa && spa.conf)
			{
				spa.ct.targetColor=spa.conf.c;
				spa.ct.targetSprite=spa.conf.s;
			}
		}
		foreach(var spt in spts)
		{
			if(spt && spt.textStyle)
			{
				spt.apply(spt.textStyle);
			}
		}
	}
	public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
	{
		down=false;
		foreach(var spa in spas)
		{
			if(spa && spa.conf)
			{
				spa.ct.targetColor=spa.conf.c;
				spa.ct.targetSprite=spa.conf.s;
			}
		}
		foreach(var spt in spts)
		{
			if(spt && spt.textStyle)
			{
				spt.apply(spt.textStyle);
			}
		}
	}
	void LateUpdate()
	{
		// With no active touches, a flag still set causes its handler to run with null event data,
		// so the press state is released.
		if(Input.touchCount==0 && enter)
			OnPointerExit(null);
		if(Input.touchCount==0 && down)
			OnPointerUp(null);
	}
	public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if(!btn.interactable)
			return;
		down=true;
		foreach(var spa in spas)
		{
			if(spa && spa.conf)
			{
				// Looks up the clicked-theme entry whose asset name matches the current conf.
				var newTheme=clickedTheme.sprites.Find(x=>x.name==spa.conf.name);
				if(newTheme)
				{
					if(spa.ct.targetSprite!=newTheme.s)
					{
						// When the sprite differs, the transition speed is set to 8000 before
						// switching.
						spa.ct.speed=8000;
					}
					spa.ct.targetColor=newTheme.c;
					spa.ct.targetSprite=newTheme.s;
				}
				else
				{
					// With no clicked variant, lightness is scaled by 0.7; 0.5 becomes 0.35.
					var c=new ColorHsl(spa.conf.c);
					c.l=Mathf.Clamp01(c.l*0.7f);
					spa.ct.targetColor=c.getRGBColor();
				}
			}
		}
		foreach(var spt in spts)
		{
			if(spt && spt.textStyle)
			{
				// Text lightness is scaled by 0.9 on press; on release or exit the text style is
				// reapplied.
				var c=new ColorHsl(spt.text.color);
				c.l=Mathf.Clamp01(c.l*0.9f);
				spt.text.color=c.getRGBColor();
			}
		}
	}
}
