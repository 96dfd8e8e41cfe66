/*
 * Shows a SpriteConf on the attached Image. In edit mode Start paints the default directly. In
 * play mode the conf setter hands sprite and colour to a ColorTransition and subscribes to the
 * conf's OnChange so later theme edits reapply. Setting conf to null fades the image's alpha to
 * zero.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[ExecuteInEditMode]
public class SpriteConfApply:MonoBehaviour
{
	Image img_;
	public Image img{get{if(!img_)img_=GetComponent<Image>();return img_;}}
	ColorTransition ct_;
	public ColorTransition ct
	{get{
		if(Application.isPlaying)
		{
			if(!ct_)
				ct_=GetComponent<ColorTransition>();
			if(ct_==null)
			{
				ct_=gameObject.AddComponent<ColorTransition>();
			}
			return ct_;
		}
		else
		{
			return null;
		}
	}}
	void Start()
	{
		if(!Application.isPlaying)
		{
			if(default_value!=null)
			{
				img.sprite=default_value.s;
				img.color=default_value.c;
				img.enabled=true;
			}
			else
			{
				img.enabled=false;
			}
		}
		else
		{
			// The default applies only if nothing has set conf before Start.
			if(!affected)
				conf=default_value;
		}
		
	}
	public SpriteConf default_value;
	public SpriteConf ex_value;
	#pragma warning disable 68
	bool affected=false;
	#pragma warning restore 68
	public SpriteConf conf
	{
		set
		{
			if(Application.isPlaying)
			{
				affected=true;
				// Unsubscribes from the previous conf so that conf no longer drives this image.
				if(ex_value!=null)
					ex_value.OnChange-=changed;
				apply(value);
				ex_value=value;
				if(value!=null)
				{
					if(value.OnChange==null)
						value.OnChange=new System.Action(changed);
					else
						value.OnChange+=changed;
				}
			}
		}
		get
		{
			return ex_value;
		}
	}
	void OnDestroy()
	{
		if(ex_value!=null)
			ex_value.OnChange-=changed;
	}
	void changed()
	{
		apply(conf);
	}
	void apply(SpriteConf s)
	{
		if(s==null)
		{
			ct.targetColor=new Color(img.color.r,img.color.g,img.color.b,0);
		}
		else
		{
			// A hidden image starts transparent in the new colour so it fades in rather than
			// popping.
			if(!img.enabled)
				img.color=new Color(s.c.r,s.c.g,s.c.b,0);
			img.enabled=true;
			ct.targetColor=s.c;
			ct.targetSprite=s.s;
		}
	}
}
