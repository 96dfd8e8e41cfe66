/*
 * Shows the ok or nok conf according to a bool preference and follows its changes; onClick flips
 * the preference.
 */
using UnityEngine;

public class SpriteConfPlayerPrefBool:MonoBehaviour
{
	public ScriptFieldPlayerPreferenceBool preference;
	public SpriteConfApply spriteConfApply;
	public SpriteConf ok;
	public SpriteConf nok;
	void Start()
	{
		preference.f.onchange+=changed;
		changed(preference.f.val);
	}
	void OnDestroy()
	{
		preference.f.onchange-=changed;
	}
	void changed(bool v)
	{
		spriteConfApply.conf=v?ok:nok;
	}
	public void onClick()
	{
		preference.f.val=!preference.f.val;
	}
}
