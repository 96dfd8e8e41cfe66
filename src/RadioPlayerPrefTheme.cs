/*
 * Binds the generic enum radio button to the Themes preference.
 */
using UnityEngine;
using UnityEngine.UI;

public class RadioPlayerPrefTheme
	:RadioPlayerPrefEnum<Themes, PreferenceTheme,ScriptFieldThemePref>
{

}
