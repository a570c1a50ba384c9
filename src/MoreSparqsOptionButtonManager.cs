/*
 * Drives one option button in the scroll list. InitOptionButton fills the texts once and keeps the
 * option's id. SetActive switches the button between highlighted and dimmed colours.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoreSparqsOptionButtonManager : MonoBehaviour
{
    [AlertIfNull] public Button optionButton;
    [AlertIfNull] public Text titleText;
    [AlertIfNull] public Text sparqText;
    [AlertIfNull] public Text costText;
    [AlertIfNull] public GameObject requiresAccountLabelGroup;
    [ReadOnly] public string id;

    public void InitOptionButton(string id, MoreSparqsOption mso, bool hasAccount)
    {
        // The manager reads this id to look up the option when the button is clicked.
        this.id = id;
        titleText.text = mso.title;
        sparqText.text = mso.sparqAmount.ToString("N0");
        // A zero cost shows "FREE". Any other cost shows a gray "$ " and two decimals, for example
        // 0.99 becomes "$ 0.99".
        costText.text = (mso.cost == 0) ? "FREE" : ColorPalette.SetTextGray("$ ") + mso.cost.ToString("F2");
        // The account label shows only when the option needs an account and the player has none.
        requiresAccountLabelGroup.SetActive(mso.requiresAccount && !hasAccount);
    }

    /// <summary>
    /// Only changes colours, to mark which button is selected. It does not activate or deactivate
    /// the GameObject.
    /// </summary>
    public void SetActive(bool active)
    {
        if (active)
        {
            optionButton.image.color = ColorPalette.purple;
            optionButton.GetComponentInChildren<Text>().color = ColorPalette.white;
            costText.color = ColorPalette.white;
        }
        else
        {
            optionButton.image.color = ColorPalette.white;
            optionButton.GetComponentInChildren<Text>().color = ColorPalette.gray;
            costText.color = ColorPalette.gray;
        }
    }
}
