/*
 * Holds the data for one option: the texts the panel and its button show, the Sparq reward,
 * whether an account is needed, the price and the isGreen flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoreSparqsOption
{
    public string title;
    public string description;
    public string buttonLabel;
    public int sparqAmount;
    public bool requiresAccount;
    public float cost;
    public bool isGreen;

    public MoreSparqsOption(string title, string description, string buttonLabel, int sparqAmount, bool requiresAccount, float cost, bool isGreen)
    {
        this.title = title;
        this.description = description;
        this.buttonLabel = buttonLabel;
        this.sparqAmount = sparqAmount;
        this.requiresAccount = requiresAccount;
        this.cost = cost;
        this.isGreen = isGreen;
    }
}
