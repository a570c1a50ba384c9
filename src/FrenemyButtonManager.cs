/*
 * InitOptionButton fills the labels and badges from a Frenemy, or shows a request-new-frenemy
 * prompt when given null. SetActive separately swaps ColorPalette colours on the button image and
 * both texts to mark selection.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FrenemyButtonManager : MonoBehaviour
{
    public Button frenemyButton;
    public Text titleText;
    public Text friendsSinceText;
    public GameObject newBadgeGroup;
    public GameObject pendingBadgeGroup;

    [HideInInspector]
    public Frenemy frenemy;

    public void InitOptionButton(Frenemy frenemy)
    {
        this.frenemy = frenemy;
        // A null frenemy turns the button into the request entry, clearing the subtitle and hiding
        // both badges.
        if (frenemy == null)
        {
            titleText.text = "Request New Frenemy";
            friendsSinceText.text = String.Empty;
            newBadgeGroup.SetActive(false);
            pendingBadgeGroup.SetActive(false);
        }
        else
        {
            titleText.text = frenemy.email;
            friendsSinceText.text = 
                "Frenemies Since " + Utils.GetDateFromEpochTime(frenemy.date_accepted).ToString("yyyy/M/d");
            newBadgeGroup.SetActive(frenemy.isNewFriend);
            pendingBadgeGroup.SetActive(frenemy.isPotentialFriend);
            // For pending requests, the date_accepted line is overwritten with the time elapsed
            // since date_requested.
            if (frenemy.isPotentialFriend)
            {               
                friendsSinceText.text = 
                    "Request Sent " + Utils.FormatSecondsToTimeRemaining(DateTime.UtcNow - Utils.GetDateFromEpochTime(frenemy.date_requested)
                        ) + " ago";
            }
        }
    }

    public void SetActive(bool active)
    {
        // When selected, the fill is orange and both texts white. Otherwise the fill is white and
        // both texts are gray.
        if (active)
        {
            frenemyButton.image.color = ColorPalette.orange;
            titleText.color = ColorPalette.white;
            friendsSinceText.color = ColorPalette.white;
        }
        else
        {
            frenemyButton.image.color = ColorPalette.white;
            titleText.color = ColorPalette.gray;
            friendsSinceText.color = ColorPalette.gray;
        }
    }
}
