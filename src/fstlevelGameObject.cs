/*
 * Keeps g active only while countGoodJob is at most 1, updating on every change.
 */
using UnityEngine;

public class fstlevelGameObject : MonoBehaviour {
	public GameObject g;
	void Start () {
		Prefs.instance.countGoodJob.onchange += changed;
		changed(Prefs.instance.countGoodJob.val);
	}
	
	void changed(int c)
	{
		g.SetActive(c<=1);
	}
}
