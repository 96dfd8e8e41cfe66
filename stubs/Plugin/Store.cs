// Stand-in for the maker's plugin: rewarded video (VideoReward, ShowResult) and billing (InAppRef).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

namespace UnityEngine.Advertisements {
	public enum ShowResult { Failed, Skipped, Finished }
}

public class VideoReward {
	public static readonly VideoReward Instance = new VideoReward();
	// GAME_VIDEO=off: no video is ready.
	public bool ready = Environment.GetEnvironmentVariable("GAME_VIDEO") != "off";

	public bool IsReady() {
		return ready;
	}
	public void Show(Action<ShowResult> done) {
		Debug.Log(ready ? "Rewarded video shown" : "Rewarded video not ready");
		done(ready ? ShowResult.Finished : ShowResult.Failed);
	}
}

[Serializable]
public class InAppRef {
	// Every product made so far, for AndroidPlugin.Inapp.loadProductDetails.
	public static readonly List<InAppRef> all = new List<InAppRef>();
	public static bool answerPaid;
	public string id;
	public string listPrice;
	public Prop prop = new Prop();

	[Serializable]
	public class Prop {
		public string price = "";
		public event Action<bool> onchange = delegate {};
		internal void change(bool paid) {
			onchange(paid);
		}
	}

	public InAppRef() {
		all.Add(this);
	}
	public void BuyFeature(string from) {
		Debug.Log("Buy " + id + " from " + from + ": " + (answerPaid ? "paid" : "unpaid"));
		prop.change(answerPaid);
	}
}
