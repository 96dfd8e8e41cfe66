/*
 * Fades a CanvasGroup and graphic in and out over three seconds after each enable, then optionally
 * deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class alphainout : MonoBehaviour
{
	public CanvasGroup cg;
	public MaskableGraphic mgr;
	public RectTransform r;
	float t = 0;
	public bool disable = true;
	void OnEnable()
	{
		resetTime();
	}
	public void resetTime()
	{
		if (cg)
			cg.alpha = 0;
		t = Time.time;
	}
	void Update()
	{
		float x = Time.time-t;
		// The triangle curve is capped at 1: x=0 gives 0, x=0.5 gives 1, it holds to x=2.5, then
		// reaches 0 at x=3.
		float y = Mathf.Min(1, 2*(1.5f-Mathf.Abs(1.5f-x)));
		if (cg)
			cg.alpha = y;
		if (mgr)
			mgr.color = new Color(mgr.color.r, mgr.color.g, mgr.color.b, y);
		if (x > 3 && disable)
			gameObject.SetActive(false);
	}
}
