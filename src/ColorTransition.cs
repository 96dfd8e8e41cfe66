using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each frame shows targetSprite on the Image and moves its colour toward targetColor by speed
/// colour units per second on every channel.
/// </summary>
[RequireComponent(typeof(Image))]
public class ColorTransition:MonoBehaviour
{
	public Color targetColor;
	public Sprite targetSprite;
	public float speed=4;
	Image img;
	void Update()
	{
		if(!img)
			img=GetComponent<Image>();
		img.sprite=targetSprite;
		var c=img.color;
		var d=speed*Time.deltaTime;
		img.color=new Color(
			Mathf.MoveTowards(c.r,targetColor.r,d),
			Mathf.MoveTowards(c.g,targetColor.g,d),
			Mathf.MoveTowards(c.b,targetColor.b,d),
			Mathf.MoveTowards(c.a,targetColor.a,d));
	}
}

/// <summary>
/// A colour as hue (degrees), saturation and lightness (0 to 1), keeping its alpha.
/// </summary>
public class ColorHsl
{
	public float h,s,l,a=1;
	public ColorHsl()
	{
	}
	public ColorHsl(Color c)
	{
		float max=Mathf.Max(c.r,Mathf.Max(c.g,c.b)),min=Mathf.Min(c.r,Mathf.Min(c.g,c.b)),d=max-min;
		l=(max+min)/2;
		a=c.a;
		if(d==0)
			return;
		s=d/(1-Mathf.Abs(2*l-1));
		if(max==c.r)
			h=60*((c.g-c.b)/d);
		else if(max==c.g)
			h=60*((c.b-c.r)/d+2);
		else
			h=60*((c.r-c.g)/d+4);
		if(h<0)
			h+=360;
	}
	public Color getRGBColor()
	{
		float c=(1-Mathf.Abs(2*l-1))*s,hh=(h%360+360)%360/60,x=c*(1-Mathf.Abs(hh%2-1)),m=l-c/2;
		float r=0,g=0,b=0;
		switch((int)hh)
		{
			case 0:r=c;g=x;break;
			case 1:r=x;g=c;break;
			case 2:g=c;b=x;break;
			case 3:g=x;b=c;break;
			case 4:r=x;b=c;break;
			default:r=c;b=x;break;
		}
		return new Color(r+m,g+m,b+m,a);
	}
}
