/*
 * A shared sprite and colour asset whose OnChange tells listeners to reapply.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SpriteConf:ScriptableObject
{
	public Sprite s;
	public Color c;
	public Action OnChange=()=>{};
}
