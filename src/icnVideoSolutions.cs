/*
 * Each frame picks the icon's sprite config: mistakes first, then a ready video, then in-app, or
 * null when IsAmazon is true.
 */
using UnityEngine;

public class icnVideoSolutions : MonoBehaviour {
	public SpriteConf s_video;
	public SpriteConf s_inapp;
	public SpriteConf s_mistakes;
	public SpriteConfApply spa;
	void LateUpdate(){
		spa.conf=Prefs.instance.show_mistakes?s_mistakes:(VideoReward.Instance.IsReady()?s_video:(AndroidPlugin.Core.IsAmazon()?null:s_inapp));
	}
}
