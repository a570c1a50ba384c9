/*
 * Restyles one structure-picker button. SetSelected switches the title, border, outline, color
 * layer and texture between a blue and white highlight and a uniform gray. SetEnabled toggles
 * clicking and a disabled overlay. The two calls are independent, so a button can look selected
 * while it is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class StructurePanelButtonManager : MonoBehaviour
{
	[AlertIfNull]
	public Image borderImage;
	[AlertIfNull]
	public Image textureImage;
	[AlertIfNull]
	public Image outlineImage;
	[AlertIfNull]
	public Image colorImage;
	[AlertIfNull]
	public Image disabledImage;
	[AlertIfNull]
	public Text titleText;
	[AlertIfNull]
	public Text costText;
	[AlertIfNull]
	public Button button;

	public void SetSelected (bool selected) {
		if (selected) {
			titleText.color = ColorPalette.white;
			borderImage.color = ColorPalette.blue;
			// The GameObject's name decides the outline color: only an object named exactly
			// "Bamboo Field" gets green.
			if (name == "Bamboo Field") {
				outlineImage.color = ColorPalette.green;
			} else {
				outlineImage.color = ColorPalette.blue;
			}
			colorImage.color = ColorPalette.white;
			// Only alpha changes on the texture, so its tint survives. Selected is fully opaque,
			// and unselected (below) is about 38%.
			textureImage.color = new Color (textureImage.color.r, textureImage.color.g, textureImage.color.b, 1.0f);
		} else {
			titleText.color = ColorPalette.gray;
			borderImage.color = ColorPalette.gray;
			outlineImage.color = ColorPalette.gray;
			colorImage.color = ColorPalette.gray;
			textureImage.color = new Color (textureImage.color.r, textureImage.color.g, textureImage.color.b, 0.38431373f);

		}
	}

	public void SetEnabled(bool enabled) {
		button.interactable = enabled;
		// The overlay is shown exactly when the button is not interactable.
		disabledImage.gameObject.SetActive (!enabled);
	}
}
