/*
 * Copies rt's height into le's minimum height every frame, even in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class propageMinHeight : MonoBehaviour {
	public LayoutElement le;
	public RectTransform rt;
	void LateUpdate () {
		le.minHeight = rt.rect.height;
	}
}
