/*
 * Shows rewarded videos through VideoReward and runs the given callback only when the result is
 * Finished. Each frame it polls whether a video is ready and raises onVideoStateChanged when that
 * changes. It can also show the shop object.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using System;

public class videoproxy : MonoBehaviour {
	private static videoproxy _instance;
	/// <summary>
	/// Found with a scene search on first access and then cached; while none exists, every access
	/// searches again and returns null.
	/// </summary>
	public static videoproxy instance{get{ if(_instance==null) _instance=FindObjectOfType<videoproxy>(); return _instance;}}
	public Text text;
	public GameObject video;
	/// <summary>
	/// Starts as an empty delegate, so raising the event with no subscribers does not throw.
	/// </summary>
	public event System.Action onVideoStateChanged=(()=>{});
	private System.Action after;
	public TranslatedString default_tr;
	public GameObject shopObj;
	public void show(System.Action after,TranslatedString trs){
		UIBack.lastFakePause = DateTime.Now;
		// Skipped or failed results do not call after.
		VideoReward.Instance.Show (r=> { if(r==ShowResult.Finished) after();});
	}

	public void show(System.Action after){
		show(after, default_tr);
	}

	public void Show(){
		video.SetActive (false);
		UIBack.lastFakePause = DateTime.Now;
		VideoReward.Instance.Show(r=> { if(r==ShowResult.Finished) after();});
	}

	public void showShop(){
		shopObj.SetActive (true);
	}

	bool lastStateReady;
	void LateUpdate(){
		bool ready = VideoReward.Instance.IsReady();
		if (lastStateReady != ready)
			onVideoStateChanged ();
		lastStateReady = ready;
	}

	static System.Action jm;
}
