/*
 * Makes an image pulse. Start creates a full-size child that copies this Image's sprite, and each
 * frame LateUpdate scales both and fades the child in a two-second cycle that restarts on enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopIcon:MonoBehaviour
{
	float st;
	GameObject child;
	Image imgChild;
	Image myImg;
	void OnEnable()
	{
		st=Time.time;
	}
	void Start()
	{
		child=new GameObject("shadow",typeof(RectTransform));
		child.layer=gameObject.layer;
		child.transform.SetParent(transform);
		child.transform.localPosition=Vector3.zero;
		var rt=child.GetComponent<RectTransform>();
		rt.anchorMin=Vector2.zero;
		rt.anchorMax=Vector2.one;
		rt.offsetMin=rt.offsetMax=Vector2.zero;
		imgChild=child.AddComponent<Image>();
		myImg=GetComponent<Image>();
	}
	void OnDestroy()
	{
		Destroy(child);
		transform.localScale=Vector3.one;
	}
	float root(float r,float f)
	{
		// Distance of f from r, divided by r's distance to the nearer end of 0..1, then clamped;
		// root(0.2,0.2) is 0 and root(0.2,0.4) is 1.
		return Mathf.Clamp01(Mathf.Abs(r-f)/Mathf.Min(r,1-r));
	}
	void LateUpdate()
	{
		var v=((Time.time-st)/2.0f)%1.0f;
		var speed=1.5f;
		// v dips to 0 where the scaled phase hits 0.2 or 0.4; for example, phase 0.3 gives
		// min(0.5, 0.25) = 0.25.
		v=Mathf.Min(root(0.2f,v*speed),root(0.4f,v*speed));
		// Scale is 1.7 when v is 0 and 1 when v is 1, while the child's alpha equals v.
		var s=Vector3.one*((1-v)*0.7f+1f);
		child.transform.localScale=s;
		transform.localScale=s;
		imgChild.sprite=myImg.sprite;
		imgChild.color=new Color(1,1,1,v);
		imgChild.preserveAspect=myImg.preserveAspect;
	}
}
