using UnityEngine;

/// <summary>
/// Radio button: tapping it (the button's onClick calls onClick) sets the saved enum to value.
/// </summary>
public class RadioPlayerPrefEnum<E,Preference,Field>:MonoBehaviour
	where Field:ScriptField<Preference>
	where Preference:PlayerPreferenceEnum<E>
{
	public E value;
	public Field preference;
	public void onClick()
	{
		preference.f.val=value;
	}
}
