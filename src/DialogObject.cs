/*
 * Holds one dialog line: speaker, expression, text, an action callback and a showStatic flag.
 */
using UnityEngine;
using UnityEngine.Events;

public class DialogObject {
	public string character;
	public string expression;
	public string text;
	public UnityAction action;
	public bool showStatic;

	public DialogObject(string character, string expression, string text, UnityAction action, bool showStatic = false){
		this.character = character;
		this.expression = expression;
		this.action = action;
		// The text is stored as returned by Utils.AddColorsToText.
		this.text = Utils.AddColorsToText (text);
		this.showStatic = showStatic;
	}
}
