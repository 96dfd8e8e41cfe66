/*
 * Each frame, in play and edit mode, makes this rect copy another rect's anchors, with offsets
 * pushed out by shadowMin and shadowMax. In edit mode it picks the first other RectTransform under
 * the parent when the target is unset or has a different parent.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class Shadow9patch:MonoBehaviour
{
	public RectTransform shadowOf;
	public RectTransform myrect;
	public bool checkMe;
	void Update ()
	{
		if(!Application.isPlaying)
		{
			myrect=GetComponent<RectTransform>();
			if(shadowOf==null || shadowOf.transform.parent!=transform.parent)
			{
				shadowOf=new List<RectTransform>(transform.parent.GetComponentsInChildren<RectTransform>()).FindAll(x=>x!=transform.parent && x!=myrect)[0];
			}
		}
		checkMe=false;
		myrect.anchorMin=shadowOf.anchorMin;
		myrect.anchorMax=shadowOf.anchorMax;
		myrect.offsetMin=shadowOf.offsetMin-shadowMin;
		myrect.offsetMax=shadowOf.offsetMax+shadowMax;
	}
	public Vector2 shadowMin=new Vector2(48.51f,50.85f);
	public Vector2 shadowMax=new Vector2(32.3f,-6.9f);
}
