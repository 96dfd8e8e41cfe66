/*
 * Keeps only objets[dayOfYear % length] and destroys the rest, so one survivor rotates daily.
 */
using UnityEngine;

public class alternerboutons : MonoBehaviour {


	public GameObject[] objets;
	
	// Use this for initialization
	void Awake () {
		int j = System.DateTime.Today.DayOfYear;
		for (int i= 0;i<objets.Length;i++)
		if (j%objets.Length != i)
			Destroy(objets[i]);

	}
}
