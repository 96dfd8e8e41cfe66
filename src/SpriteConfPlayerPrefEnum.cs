/*
 * Shows ok while an enum preference equals value and nok otherwise, following its changes from
 * Start until destroyed.
 */
using UnityEngine;

public class SpriteConfPlayerPrefEnum<E,Preference,Field>:MonoBehaviour
	where Field:ScriptField<Preference>
	where Preference:PlayerPreferenceEnum<E>
{
	public E value;
	public Field preference;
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
	void changed(E v)
	{
		spriteConfApply.conf=v.Equals(value)?ok:nok;
	}
}
