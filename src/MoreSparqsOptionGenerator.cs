/*
 * Builds the full set of options the panel can show. Six fixed entries come first, under ids that
 * SetupOptionPanel handles by name, and then one entry per IAP product, keyed by product id. Those
 * product entries fall to SetupOptionPanel's default case, which starts a purchase. Dictionary.Add
 * throws on a duplicate key, so a product id equal to one of the fixed ids would stop the build.
 */
using System.Collections.Generic;
using UnityEngine;

public static class MoreSparqsOptionGenerator
{
    public static Dictionary<string, MoreSparqsOption> CreateSparqsOptionDictionary()
    {
        Dictionary<string, MoreSparqsOption> msoDictionary = new Dictionary<string, MoreSparqsOption>();

        msoDictionary.Add("unityAds", new MoreSparqsOption("View Word From Sponsor",
            "View an ad from one of our sponsors to earn SPARQs!", "View Ad", 15,
            false, 0, false));
        // Trivia and the solar or wind photo are the only entries with isGreen set.
        msoDictionary.Add("trivia", new MoreSparqsOption("Answer Trivia Questions",
            "How much do you know? Answer trivia questions to earn SPARQs!" +
            " Each correct answer earns SPARQs, and increases the amount of SPARQs you can receive on your next correct answer.\n\n" +
            "You can play once per hour!",
            "Start", 15, false, 0, true));
        msoDictionary.Add("solarOrWindPhoto", new MoreSparqsOption("Solar Or Wind Photo",
            "Take a picture of solar panels or wind turbines and earn SPARQs!", "Take Photo",
            100, false, 0, true));

        msoDictionary.Add("firstFrenemy", new MoreSparqsOption("Recruit A Frenemy",
            "Are they your friends? Yes! Are they your enemies? Yes! They're Frenemies!\n\n" +
            "Recruit a friend to play the game and become their first Frenemy to earn 250 SPARQs!\n\n" +
            ColorPalette.SetTextBlue("BONUS! Earn 4x the normal amount for a limited time!"),
            "Add Frenemy", 250 * 4, true, 0, false));
        msoDictionary.Add("addFrenemy", new MoreSparqsOption("Add A Frenemy",
            "Are they your friends? Yes! Are they your enemies? Yes! They're Frenemies!" +
            " Add a player as a Frenemy and earn at least 25 SPARQs!",
            "Add Frenemy", 25, true, 0, false));

        msoDictionary.Add("frenemyCode", new MoreSparqsOption("Scan Frenemy Code",
            "Take a picture of a frenemy's code and earn SPARQs! Click 'Show Scanner' to scan!",
            "Scan Code", 50, true, 0, false));

        // Reads the product list when this runs, so products added later do not appear until the
        // dictionary is built again.
        foreach (KeyValuePair<string, IAPProduct> pair in UnityIAPManager.productDictionary)
        {
            msoDictionary.Add(pair.Key, new MoreSparqsOption("Purchase " + pair.Value.title,
                "Trade some vintage currancy for Sparqs!",
                "Purchase Sparqs", pair.Value.sparqAmount, false, pair.Value.cost, false));
        }

        return msoDictionary;
    }
}
