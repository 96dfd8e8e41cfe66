using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A button that ignores taps while its UI animates.
/// </summary>
public class AdvancedButton : Button {
	public UI ui;

	public ButtonClickedEvent OnClick {
		get { return onClick; }
		set { onClick = value; }
	}

	public override void OnPointerClick(PointerEventData eventData) {
		if (ui && ui.inAnim) {
			return;
		}
		base.OnPointerClick (eventData);
	}
}
