using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ToolTipObject {
	public string text;
	public Vector3 position;
	public Vector2 size;
	public Button triggerButton;
	public UnityIntEvent triggerEvent;
	public UnityAction callbackAction;

	// Placeholder: text stays null, so TutorialManager skips it without callbacks.
	public ToolTipObject(){
	}

	public ToolTipObject(string text, Vector3 position, Vector2 size){
		this.text = text;
		this.position = position;
		this.size = size;
	}

	public ToolTipObject(string text, Vector3 position, Vector2 size, Button triggerButton, UnityAction callbackAction) : this(text, position, size){
		this.triggerButton = triggerButton;
		this.callbackAction = callbackAction;
	}

	public ToolTipObject(string text, Vector3 position, Vector2 size, Button triggerButton, ref UnityIntEvent triggerEvent, UnityAction callbackAction) : this(text, position, size, triggerButton, callbackAction){
		this.triggerEvent = triggerEvent;
	}
}
