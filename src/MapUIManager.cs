/*
 * Drives the level HUD: three goal stars, four resource-rating bars and a ratings tooltip for the
 * map code held by cloud services. Each star setter returns early in simulation mode, sets its
 * star, reports completion to analytics, may start the next tutorial, and then calls
 * CheckForLevelComplete. The clean-air and capacity stars pass whether the previous star's dialog
 * was already completed, which chains them after it. Init must run after the current map code is
 * set, because every bar looks that code up in the map option dictionary.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapUIManager : MonoBehaviour
{
    public UIController uiController;
    public Text mapNumberText;
    public StarButtonManager networkStarManager;
    public StarButtonManager energyStarManager;
    public StarButtonManager cleanAirStarManager;
    public RectTransform solarRatingImg;
    public RectTransform windRatingImg;
    public RectTransform bioRatingImg;
    public RectTransform geoRatingImg;

    public int cleanAirPoints = 0;

    void Awake()
    {
        // Clears all three stars to zero fill before any goal update arrives.
        ResetStars();
    }

    public void Init()
    {
		SetMapText (GetMap ());
		SetSolarRatingImage ();
		SetWindRatingImage ();
		SetBioRatingImage ();
		SetGeoRatingImage ();
    }

    public void ResetStars()
    {
        networkStarManager.SetColors(0, false, true);
        cleanAirStarManager.SetColors(0, false, true);
        energyStarManager.SetColors(0, false, true);
    }

    public void SetMapText(string map)
    {
        mapNumberText.text = map;
    }

    public void SetNetworkStar(bool complete)
    {
        //Don't run in Sim Mode
        if (uiController.gameController.simulationMode)
        {
            return;
        }
        // The network star is all-or-nothing, with fill 1 or 0. It is the only star whose
        // completion is saved through UpdateDialogInfo.
        networkStarManager.SetColors(complete ? 1 : 0, complete, true);
        if (complete)
        {
            uiController.gameController.mobileAnalyticsManager.EventGoalCompleted("NetworkStar");
            //Save Progress
            uiController.gameController.cloudServices.UpdateDialogInfo("NetworkStar", "complete");
            //Tutorial
            if (!uiController.gameController.cloudServices.AlreadyCompletedDialog("CleanAirStar"))
            {
                uiController.tutorialManager.InitTutorial("CleanAirStar", "00");
            }
        }
        CheckForLevelComplete();
    }

    public void SetCleanAirStar(int current, int needed)
    {
        //Don't run in Sim Mode
        if (uiController.gameController.simulationMode)
        {
            return;
        }
        bool complete = current >= needed;
        // Fill is the progress ratio: 3 of 5 gives 0.6. It is not clamped, so 7 of 5 gives 1.4. A
        // needed value of 0 yields Infinity, or NaN when current is also 0, and throws no
        // exception.
        cleanAirStarManager.SetColors((float)current / needed, complete, uiController.gameController.cloudServices.AlreadyCompletedDialog("NetworkStar"));

        if (complete)
        {
            uiController.gameController.mobileAnalyticsManager.EventGoalCompleted("CleanAirStar");

            //Tutorial
            if (!uiController.gameController.cloudServices.AlreadyCompletedDialog("CapacityStar"))
            {
                uiController.tutorialManager.InitTutorial("CapacityStar", "00");
            }
        }
        CheckForLevelComplete();
    }

    public void SetEnergyCapacityStar(float current, float needed)
    {
        //Don't run in Sim Mode
        if (uiController.gameController.simulationMode)
        {
            return;
        }
        bool complete = current >= needed;
       
        energyStarManager.SetColors(current / needed, complete, uiController.gameController.cloudServices.AlreadyCompletedDialog("CleanAirStar"));
        if (complete)
        { 
            uiController.gameController.mobileAnalyticsManager.EventGoalCompleted("CapacityStar");
        }
        CheckForLevelComplete();
    }

    public bool CheckForLevelComplete()
    {
        if (uiController.gameController.simulationMode)
        {
            return false;
        }
        // Every star setter calls this, so UnlockNextLevel runs again on each later update while
        // all three stars stay complete.
        if (networkStarManager.isComplete && energyStarManager.isComplete && cleanAirStarManager.isComplete)
        {
            uiController.gameController.UnlockNextLevel();
            return true;
        }
        return false;
    }

    public void SetSolarRatingImage()
    {
        float rating = uiController.gameController.map.mapOptionDictionary[GetMap()].solarRating;

        // Turns the rating into a vertical inset that shrinks as the rating grows. Rating 1 gives
        // 20.3 × e^-1.3 ≈ 5.5, rating 0.5 gives ≈ 10.6, and rating 0.1 gives ≈ 17.8. The same
        // inset at top and bottom gives a taller, centred bar for a better rating.
        float inset = 20.3f * Mathf.Exp(-1.3f * rating);

        solarRatingImg.offsetMin = new Vector2(solarRatingImg.offsetMin.x, inset);
        solarRatingImg.offsetMax = new Vector2(solarRatingImg.offsetMax.x, -inset);
    }

    public void SetWindRatingImage()
    {
        float rating = uiController.gameController.map.mapOptionDictionary[GetMap()].windRating;

        float inset = 20.3f * Mathf.Exp(-1.3f * rating);

        // The horizontal offsets are read from the solar bar, so all four bars share its left and
        // right insets.
        windRatingImg.offsetMin = new Vector2(solarRatingImg.offsetMin.x, inset);
        windRatingImg.offsetMax = new Vector2(solarRatingImg.offsetMax.x, -inset);
    }

    public void SetBioRatingImage()
    {
        float rating = uiController.gameController.map.mapOptionDictionary[GetMap()].biomassRating;

        float inset = 20.3f * Mathf.Exp(-1.3f * rating);

        bioRatingImg.offsetMin = new Vector2(solarRatingImg.offsetMin.x, inset);
        bioRatingImg.offsetMax = new Vector2(solarRatingImg.offsetMax.x, -inset);
    }

    public void SetGeoRatingImage()
    {
        float rating = uiController.gameController.map.mapOptionDictionary[GetMap()].geoRating;

        float inset = 20.3f * Mathf.Exp(-1.3f * rating);

        geoRatingImg.offsetMin = new Vector2(solarRatingImg.offsetMin.x, inset);
        geoRatingImg.offsetMax = new Vector2(solarRatingImg.offsetMax.x, -inset);
    }
		

    public string GetMap()
    {
		// Every rating setter and the tooltip call this, so they reflect the map code stored at
		// the moment of the call.
		return uiController.gameController.cloudServices.GetCurrentMap ();
    }

    public void ShowRatingsTooltip()
    {
        MapOption currentMap = uiController.gameController.map.mapOptionDictionary[GetMap()];
        // P0 formats a fraction as a whole percent, so 0.75 shows as 75 percent, with spacing set
        // by the culture. Solar, bio and geo go through colour helpers, while wind stays plain
        // text.
        uiController.LaunchToolTip("ENERGY RESOURCE RATINGS\n" +
                                    ColorPalette.SetTextYellow("Solar " + currentMap.solarRating.ToString("P0")) + "  " + "Wind " + currentMap.windRating.ToString("P0") + "\n" +
                                    ColorPalette.SetTextGreen("  Bio " + currentMap.biomassRating.ToString("P0")) + " " + ColorPalette.SetTextOrange("  Geo " + currentMap.geoRating.ToString("P0")),
                                    93.5f, -150, 202, 64);		
    }

}
