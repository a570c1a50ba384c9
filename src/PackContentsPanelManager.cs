/*
 * Fills a pack-contents panel from three strings: type picks the title prefix and the icon and
 * background colours, level picks a Roman numeral suffix and icon sprite, and amount becomes the
 * count label. simCon icons load from Resources, while buildCon icons come from SpriteSheetManager
 * solarField sprites. All four UI references must be set before InitPanel runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class PackContentsPanelManager : MonoBehaviour {
    [AlertIfNull]public Text titleText;
    [AlertIfNull]public Text amountText;
    [AlertIfNull]public Image typeImage;
    [AlertIfNull]public Image backgroundImage;
    public void InitPanel (string type, string level, string amount) {
        // An unknown type matches no case, so the title, icon and colours stay unchanged and only
        // the amount label updates.
        switch (type)
        {
            case "simCon":
                titleText.text = "Simulate Items Level ";
                typeImage.color = Color.white;
                backgroundImage.color = ColorPalette.GetTransparent(ColorPalette.orange, 0.2f);
                // Any level besides "3" or "2", including null, falls through to level I.
                if (level == "3")
                {
                    titleText.text += "III";
                    typeImage.sprite = Resources.Load<Sprite>("hatcher");
                }
                else if (level == "2")
                {
                    titleText.text += "II";
                    typeImage.sprite = Resources.Load<Sprite>("centurion");
                }
                else
                {
                    titleText.text += "I";
                    typeImage.sprite = Resources.Load<Sprite>("grunt");
                }
            break;
            case "buildCon":
                titleText.text = "Build Items Level ";
                // Here the icon is tinted blue, whereas simCon keeps it white.
                typeImage.color = ColorPalette.GetTransparent(ColorPalette.blue, 0.73f);
                backgroundImage.color = ColorPalette.GetTransparent(ColorPalette.blue, 0.2f);
                if (level == "3")
                {
                    titleText.text += "III";
                    typeImage.sprite = SpriteSheetManager.instance.GetStructureSprite("solarField", "3A", true);
                }
                else if (level == "2")
                {
                    titleText.text += "II";
                    typeImage.sprite = SpriteSheetManager.instance.GetStructureSprite("solarField", "2", true);
                }
                else
                {
                    titleText.text += "I";
                    typeImage.sprite = SpriteSheetManager.instance.GetStructureSprite("solarField", "1", true);
                }
            break;
        }
        // Example: amount "5" shows "x5".
        amountText.text = "x" + amount;
	}
}
