/*
 * Bursts len confetti pieces from the centre of target. On enable, each piece gets a random
 * colour, tilt and velocity. Then LateUpdate moves, shrinks and spins them under gravity, and
 * deactivates todisable once no piece overlaps this object's rect.
 */
using UnityEngine;
using UnityEngine.UI;

public class confetie : MonoBehaviour {
	public RectTransform confeties_model;
	RectTransform[] confeties;
	Vector2[] directions;
	float[] angulars;
	public int len;
	public RectTransform target;
	public Vector2 size;
	public Color[] color;
	public GameObject todisable;
	float startTime;

	/// <summary>
	/// Climbs the parents, re-expressing pos in each parent's local space; the recursion stops only
	/// at an object named "Canvas".
	/// </summary>
	Vector2 canvasPos( Transform r, Vector2 pos ) {
		Debug.Log ("rect "+r.gameObject.name+" pos="+pos+" transformedPos="+r.TransformPoint(pos));
		if ( r.gameObject.name == "Canvas")
			return pos;
		else
			return canvasPos( r.parent, r.parent.InverseTransformPoint(r.TransformPoint(pos)));
	}
	void OnEnable()
	{
		// The model itself fills slot 0, so len-1 clones are made under its parent, and later
		// enables reuse them.
		if (confeties == null || confeties.Length == 0) {// Do this only once.
			confeties = new RectTransform[len];
			confeties[0] = confeties_model;
			for (int i = 1;i < len;++i)
			{
				confeties[i] = RectTransform.Instantiate(confeties_model);
				confeties[i].SetParent(confeties_model.parent);
				confeties[i].localPosition = Vector3.zero;
			}
		}
		Vector2 position = canvasPos(target,target.rect.center);
		Debug.Log("position = "+position);
		angulars = new float[len];
		directions = new Vector2[len];
		for( int i = 0; i < len; i++) {
			Image conf = confeties[i].GetComponent<Image>();
			ColorHsl c = new ColorHsl();
			c.l = Random.Range(0.5f,0.7f);
			c.s = Random.Range(0.8f,1f);
			c.h = Random.Range(0,360);
			conf.color = c.getRGBColor();
			confeties[i].localScale = Vector3.one;
			// Centred anchors make the offsets relative to the parent's centre, so each piece
			// spans size around position.
			confeties[i].anchorMax = confeties[i].anchorMin = Vector3.one/2;
			confeties[i].offsetMin = position-size/2;
			confeties[i].offsetMax = position+size/2;
			angulars[i] = Random.Range(-2.0f*Mathf.PI,2.0f*Mathf.PI);
			confeties[i].localRotation = Quaternion.Euler(0,0,angulars[i]);
			float angl = Random.Range(0,Mathf.PI*2.0f);
			directions[i] = new Vector2(Mathf.Cos(angl), Mathf.Sin(angl))*Random.Range(400f,1200f);
		}
		startTime = Time.time;
	}
	void LateUpdate()
	{
		if (directions == null) return;
		bool overlaps = false;
		Rect bigRect = GetComponent<RectTransform>().rect;
		for( int i = 0; i < len; i++) {
			// Scale follows 1/(1+elapsed): 1 at start, 0.5 after one second.
			confeties[i].localScale = Vector3.one*1.0f/(1.0f+Time.time-startTime);
			confeties[i].offsetMin += directions[i]*Time.deltaTime;
			confeties[i].offsetMax += directions[i]*Time.deltaTime;
			// Gravity of 250 units per second squared bends the velocities downward.
			directions[i] += new Vector2(0,-250)*Time.deltaTime;
			confeties[i].localRotation *= Quaternion.Euler(0,0,angulars[i]*Time.deltaTime*100);
			Rect r = confeties[i].rect;
			r.center += confeties[i].offsetMin;
			overlaps = overlaps || r.Overlaps(bigRect);
		}
		if (!overlaps)
			todisable.SetActive(false);
	}
}
