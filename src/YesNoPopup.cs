/*
 * Popup that reports Yes or No presses to subscribers and passes itself; subclasses can override
 * either handler.
 */
using UnityEngine;
using System;

public class YesNoPopup : APopup {
	public event Action<YesNoPopup> OnYes;
	public event Action<YesNoPopup> OnNo;
	
	public virtual void HandleYesButtonPressed() {
		if (OnYes != null) {
			OnYes(this);
		}
	}
	
	public virtual void HandleNoButtonPressed() {
		if (OnNo != null) {
			OnNo(this);
		}
	}
}
