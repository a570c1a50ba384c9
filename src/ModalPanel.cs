using UnityEngine;
using UnityEngine.UI;

public class ModalPanel : MonoBehaviour {
	[AlertIfNull]
	public Text questionText;
	[AlertIfNull]
	public Image iconImage;
	[AlertIfNull]
	public Button button1, button2, button3;
	public Button button4; //special prefab only

	public void NewChoice(ModalPanelDetails details){
		gameObject.SetActive(true);
		questionText.text = details.question;
		iconImage.gameObject.SetActive(details.iconImage != null);
		if(details.iconImage != null){
			iconImage.sprite = details.iconImage;
		}
		SetButton(button1, details.button1Details);
		SetButton(button2, details.button2Details);
		SetButton(button3, details.button3Details);
		SetButton(button4, details.button4Details);
	}

	//Shows the message with no way to dismiss it
	public void NoChoice(ModalPanelDetails details){
		NewChoice(new ModalPanelDetails{ question = details.question, iconImage = details.iconImage });
	}

	void SetButton(Button button, EventButtonDetails details){
		if(button == null){
			return;
		}
		button.onClick.RemoveAllListeners();
		button.gameObject.SetActive(details != null);
		if(details == null){
			return;
		}
		button.GetComponentInChildren<Text>(true).text = details.buttonTitle;
		button.onClick.AddListener(ClosePanel);
		if(details.action != null){
			button.onClick.AddListener(details.action);
		}
	}

	void ClosePanel(){
		gameObject.SetActive(false);
	}
}
