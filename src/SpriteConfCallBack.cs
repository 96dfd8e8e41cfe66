/*
 * Lets a UI event set the conf of a linked SpriteConfApply.
 */
using UnityEngine;

public class SpriteConfCallBack:MonoBehaviour
{
	public SpriteConfApply spa;
	public void set(SpriteConf s)
	{
		spa.conf=s;
	}
}
