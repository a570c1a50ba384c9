/*
 * Shows a list of dialog entries one at a time. InitPanel stores the list and shows its first
 * entry; each button press plays a click, removes that entry, and shows the next entry or hides
 * the panel once the list is empty. The list is changed in place, so the caller's list is used up
 * as the dialog advances.
 */
using UnityEngine;
using UnityEngine.UI;  
using System.Collections.Generic;

public class DialogPanel : MonoBehaviour 
{	
	[AlertIfNull]
	public Image image;
	[AlertIfNull]
	public Button button;
	[AlertIfNull]
	public Text text;
	[AlertIfNull]
	public Image staticMaskImage;

	private CanvasGroup textCanvasGroup;
	
	public IList<DialogObject> dialogSet;
	public GameController gameController;

	private float letterPause = 0.001f;
	
	public void InitPanel(IList<DialogObject> dialogSet) {
		this.dialogSet = dialogSet;
		SetDialog ();
	}

	void Awake() {
		textCanvasGroup = text.GetComponent<CanvasGroup> ();
	}

	void Update() {
		// SetText resets alpha to 0, so each new line fades in over about one second of frame
		// time.
		if (textCanvasGroup.alpha < 1) {
			textCanvasGroup.alpha += Time.deltaTime;
		}
	}
	
	public void SetDialog () {
		SetText ();
		SetImage ();
		SetButton ();
	}
	
	public void SetText () {		
		text.text = dialogSet [0].text;

		textCanvasGroup.alpha = 0f;
	}
	
	public void SetImage () {
		if (dialogSet [0].expression == "static") {
			image.sprite = Resources.Load<Sprite> (dialogSet[0].character + "-" + dialogSet[0].expression);
			image.color = ColorPalette.GetTransparent (ColorPalette.blue, 0.3f);
		} else {
			image.sprite = SpriteSheetManager.instance.GetCharacterSprite(dialogSet[0].character, dialogSet[0].expression);
			image.color = ColorPalette.blue;
		}

		staticMaskImage.enabled = dialogSet [0].showStatic;
	}
	
	public void SetButton () {
		// The label reads OK only when the shown entry is the last one left.
		button.GetComponentInChildren<Text>().text = dialogSet.Count == 1 ? "OK" : "NEXT";
		
		// Old listeners are cleared so that an earlier entry's action cannot fire again on a later
		// press.
		button.onClick.RemoveAllListeners ();
		button.onClick.AddListener (delegate() {
			NextDialog();
		} );
		
		if (dialogSet [0].action != null) {
			button.onClick.AddListener (dialogSet [0].action);
		}
	}
	
	public void NextDialog () 
	{
		AudioManager.instance.PlayButtonClickGame();	

		dialogSet.RemoveAt (0);
		
		if (dialogSet.Count > 0) {
			SetDialog ();
		} else {
			gameObject.SetActive(false);
		}
	}
}
