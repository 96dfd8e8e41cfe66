/*
 * Ties the generic enum sprite switch to the Themes preference.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteConfPlayerPrefTheme
	:SpriteConfPlayerPrefEnum<Themes, PreferenceTheme, ScriptFieldThemePref>
{

}
