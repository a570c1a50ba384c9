/*
 * Builds in-game modal dialogs from fixed or caller-supplied text and shows them through one
 * shared ModalPanel. Most public methods fill a fresh ModalPanelDetails with a question and up to
 * three EventButtonDetails, then pass it to modalPanel.NewChoice, or to NoChoice for a dialog
 * without buttons. Button actions are closures that reach into gameController's subsystems only
 * when pressed, so they act on the state at press time, not at build time. The error dialogs form
 * chains linked by Invoke with method-name strings and delays, and a stored "errorSpiral" value
 * picks which chain ErrorExit starts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ModalPanelGenerator : MonoBehaviour
{
    
    #region PROPERTIES
    
    [AlertIfNull]
    public Sprite sparqIcon;

    [AlertIfNull]
    public GameController gameController;
    
    [AlertIfNull]
    public ModalPanel modalPanel;
    
    #endregion
    
    #region PUBLIC_FUNCTIONS

    /// <summary>
    /// Shows a one-button announcement built by plain assignments, with TestCancelFunction as the
    /// button's handler.
    /// </summary>
    public void TestC() {
        ModalPanelDetails myChoice = new ModalPanelDetails();
        myChoice.question = "This is an announcement!\nIf you don't like it, shove off!";
        myChoice.button1Details = new EventButtonDetails();
        myChoice.button1Details.buttonTitle = "Gotcha!";
        myChoice.button1Details.action = new UnityAction(TestCancelFunction);
        modalPanel.NewChoice(myChoice);
    }

    /// <summary>
    /// Same announcement as TestC, built with object initializers and with sparqIcon attached as
    /// the icon.
    /// </summary>
    public void TestCI() {
        ModalPanelDetails myChoice = new ModalPanelDetails{
            question = "This is an announcement!\nIf you don't like it, shove off!",
            iconImage = sparqIcon
        };
        myChoice.button1Details = new EventButtonDetails{
            buttonTitle = "Gotcha!",
            action = new UnityAction(TestCancelFunction)
        };
        modalPanel.NewChoice(myChoice);
    }

    /// <summary>
    /// Confirmation whose confirm button lives in the button3 slot and is labelled with the cost.
    /// The label uses the "N0" format, so 1500 becomes "1,500" under a culture with comma grouping.
    /// The caller's action runs only if that button is pressed.
    /// </summary>
    public void ConfirmUseSparqs(string questionText, int sparqs, UnityAction action) {
        ModalPanelDetails myChoice = new ModalPanelDetails{
            question = questionText
        };
        myChoice.button3Details = new EventButtonDetails{
            buttonTitle = sparqs.ToString("N0"),
            action = action
        };
        // An empty delegate rather than null gives Cancel an action that does nothing of its own.
        myChoice.button1Details = new EventButtonDetails{
            buttonTitle = "Cancel",
            action = delegate {}
        };
        modalPanel.NewChoice(myChoice);
    }

    /// <summary>
    /// Convenience overload that supplies the default question text.
    /// </summary>
    public void ConfirmUseSparqs(int sparqs, UnityAction action) {
        ConfirmUseSparqs("Use sparqs to complete action?", sparqs, action);
    }

    public void NotEnoughSparqs() {
        ModalPanelDetails myChoice = new ModalPanelDetails{
            question = "You don't have enough SPARQs to complete this action! Get more SPARQs?"
        };
        // YES only re-activates the moreSparqsManager object; it does not charge or grant anything
        // itself.
        myChoice.button2Details = new EventButtonDetails{
            buttonTitle = "YES",
            action = delegate {
                gameController.uiController.moreSparqsManager.gameObject.SetActive(true);
            }
        };
        myChoice.button1Details = new EventButtonDetails{
            buttonTitle = "NO",
            action = delegate {}
        };
        modalPanel.NewChoice(myChoice);
    }

    public void ConfirmResetAll() {
        ModalPanelDetails myChoice = new ModalPanelDetails{
            question = "Are you sure you want to reset your progress? You cannot undo this action!"
        };
        // The destructive ResetAll call happens only on YES; building the dialog changes nothing.
        myChoice.button2Details = new EventButtonDetails{
            buttonTitle = "YES",
            action = delegate {
                gameController.cloudServices.ResetAll();
            }
        };
        myChoice.button1Details = new EventButtonDetails{
            buttonTitle = "CANCEL",
            action = delegate {}
        };
        modalPanel.NewChoice(myChoice);
    }

    /// <summary>
    /// The energy parameter is not used in building this dialog; only questionText and action shape
    /// it.
    /// </summary>
    public void ConfirmRecycle(string questionText, float energy, UnityAction action) {
        ModalPanelDetails myChoice = new ModalPanelDetails{
            question = questionText
        };
        myChoice.button2Details = new EventButtonDetails{
            buttonTitle = "OK",
            action = action
        };
        myChoice.button1Details = new EventButtonDetails{
            buttonTitle = "Cancel",
            action = delegate {}
        };
        modalPanel.NewChoice(myChoice);
    }

    /// <summary>
    /// The suffix is appended directly after the fixed sentence, which already ends in a space, so
    /// callers pass just the detail text.
    /// </summary>
    public void ConfirmPurchaseError(string messageSuffix) {
        ModalPanelDetails myChoice = new ModalPanelDetails{
            question = "There was a problem with processing your purchase. " + messageSuffix
        };

        myChoice.button2Details = new EventButtonDetails{
            buttonTitle = "OK",
            action = delegate {}
        };

        myChoice.button1Details = new EventButtonDetails{
            buttonTitle = "Contact Support",
            action = delegate {
                // Invoking the report-bug button's onClick runs its listeners as if it had been
                // clicked, reusing that flow without a reference to its handler.
                gameController.uiController.settingsPanelManager.reportBugButton.onClick.Invoke();
            }
        };
        modalPanel.NewChoice(myChoice);
    }

    /// <summary>
    /// The reward is applied inside the OK! handler, so sparqs are granted only when the player
    /// acknowledges the message, and again on each press if the panel lets it fire more than once.
    /// </summary>
    public void ConfirmSparqReward(string message, int sparqs) {
        ModalPanelDetails myChoice = new ModalPanelDetails{
            question = message
        };
        myChoice.button1Details = new EventButtonDetails{
            buttonTitle = "OK!",
            action = delegate {
                gameController.AdjustSparqs(sparqs);
            }
        };
        modalPanel.NewChoice(myChoice);
    }

    /// <summary>
    /// Single OK button with no side effect; also used as a follow-up dialog from ShareReplay.
    /// </summary>
    public void GenericConfirm(string message) {
        ModalPanelDetails myChoice = new ModalPanelDetails{
            question = message
        };
        myChoice.button1Details = new EventButtonDetails{
            buttonTitle = "OK",
            action = delegate {}
        };
        modalPanel.NewChoice(myChoice);
    }

    /// <summary>
    /// Two-button variant of GenericConfirm where OK runs the caller's action and Cancel does
    /// nothing.
    /// </summary>
    public void GenericAction(string message, UnityAction okAction) {
        ModalPanelDetails myChoice = new ModalPanelDetails{
            question = message
        };
        myChoice.button2Details = new EventButtonDetails{
            buttonTitle = "OK",
            action = okAction
        };
        myChoice.button1Details = new EventButtonDetails{
            buttonTitle = "Cancel",
            action = delegate {}
        };
        modalPanel.NewChoice(myChoice);
    }

    public void ShareReplay() {
        ModalPanelDetails myChoice = new ModalPanelDetails{
            question = "Share simulation replay to earn SPARQs and access defense replays?"
        };
        myChoice.button2Details = new EventButtonDetails{
            buttonTitle = "OK",
            action = delegate {
                // Metadata is set immediately before the sharing modal opens, so it reflects the
                // alias, defender, energy and map at press time. Energy uses "F0", so 12.6 is
                // recorded as "13".
                EveryplayManager.instance.SetMetadata("simulating_user_name", gameController.cloudServices.GetAlias());
                EveryplayManager.instance.SetMetadata("defending_user_name", gameController.cloudServices.GetDefendingGridUsername());
                EveryplayManager.instance.SetMetadata("energy_collected", gameController.energyCollected.ToString("F0"));
                EveryplayManager.instance.SetMetadata("level", gameController.cloudServices.GetCurrentMap());
                EveryplayManager.instance.ShowEveryPlayModal();
            }
        };

        myChoice.button1Details = new EventButtonDetails {
            buttonTitle = "Not This Time",
            action = delegate {
                // canViewReplays is stored as the string "false", not a bool. The simulation is
                // ended before the follow-up notice opens, and that notice is shown from inside
                // this button's handler.
                gameController.cloudServices.canViewReplays = "false";
                gameController.EndSimulation(true);
                GenericConfirm("You will not be able to view replays of attacks against you until you share your next simulation.");
            }
        };
            
        modalPanel.NewChoice(myChoice);
    }

    public void GameCenterAsk() {
        ModalPanelDetails myChoice = new ModalPanelDetails{
            question = "Sign into Game Center? This will ensure your game is saved across devices."
        };
        myChoice.button2Details = new EventButtonDetails{
            buttonTitle = "OK",
            action = delegate {
                // OK triggers SignIntoGooglePlayGames on cloudServices.
                gameController.cloudServices.SignIntoGooglePlayGames();
            }
        };
        myChoice.button1Details = new EventButtonDetails {
            buttonTitle = "Not This Time",
            action = delegate {}
        };
        modalPanel.NewChoice(myChoice);
    }

    /// <summary>
    /// lambdaSuccess only changes the wording: true means an update is known to be required, false
    /// means the version could not be detected.
    /// </summary>
    public void VersionUpdate(bool lambdaSuccess) {
        ModalPanelDetails myChoice = new ModalPanelDetails();
        if (lambdaSuccess) {
            myChoice.question = "Game update required. Get new version now?";
        } else {
            myChoice.question = "Unable to detect version. You may need to download the latest version of the game. Get new version now?";
        }
        // Only button1 is set, so this dialog offers Update as its only button. After opening the
        // store URL the title loading panel is activated.
        myChoice.button1Details = new EventButtonDetails{
            buttonTitle = "Update",
            action = delegate {
                Application.OpenURL("market://details?id=com.selvazo.thegrid");
                gameController.uiController.titleLoadingPanel.SetActive(true);
            }
        };
        modalPanel.NewChoice(myChoice);
    }

    /// <summary>
    /// Passes details without any button entries to NoChoice, the buttonless path.
    /// </summary>
    public void GenericNoChoice(string message) {
        ModalPanelDetails myChoice = new ModalPanelDetails{
            question = message,
        };
        modalPanel.NoChoice(myChoice);
    }

    /// <summary>
    /// preText is joined to the fixed prompt with a leading space, giving "Not logged in! Create an
    /// account…" by default.
    /// </summary>
    public void LoginAsk(string preText = "Not logged in!") {
        ModalPanelDetails myChoice = new ModalPanelDetails{
            question = preText + " Create an account to ensure your game is saved across devices? Otherwise your progress may be lost."
        };
        myChoice.button2Details = new EventButtonDetails{
            buttonTitle = "OK",
            action = delegate {
                // Opens the login panel in "register" mode with an empty second argument.
                gameController.uiController.loginPanelManager.Init("register", string.Empty);
            }
        };
        myChoice.button1Details = new EventButtonDetails {
            buttonTitle = "Not Right Now",
            action = delegate {}
        };
        modalPanel.NewChoice(myChoice);
    }

    /// <summary>
    /// The loading panel is shown with its own message before the dialog is built, so it is already
    /// up when the dialog appears.
    /// </summary>
    public void ErrorExit(string text, string errorCode) {
        LoadingPanelManager.instance.Show("Please close app and re-open");

        ModalPanelDetails myChoice = new ModalPanelDetails{
            question = text + " Try closing the app and reopening. If the problem persists, contact VELRERIX Games. Error Code: " + errorCode
        };
        myChoice.button1Details = new EventButtonDetails {
            buttonTitle = "RESET GAME",
            action = delegate {
                // ConfirmResetAll is started by name 0.2 seconds later, on a later frame, rather
                // than from inside this button's callback. Renaming that method breaks the string
                // silently.
                Invoke("ConfirmResetAll", 0.2f);
            }
        };
        myChoice.button2Details = new EventButtonDetails {
            buttonTitle = "OK",
            action = delegate {
                // The stored "errorSpiral" value picks the follow-up chain: missing starts chain 1
                // after 5 seconds, "1" starts chain 2, and any other value shows nothing further.
                // The key is read once per comparison.
                if (gameController.cloudServices.gridDataSet.Get("errorSpiral") == null) {
                    Invoke("ErrorSpiral1", 5);
                }
                else if (gameController.cloudServices.gridDataSet.Get("errorSpiral") == "1") {
                    Invoke("ErrorSpiral2", 5);
                }
            }
        };
        modalPanel.NewChoice(myChoice);
    }

    /// <summary>
    /// First step of chain 1. Each step's button schedules the next by name with Invoke, so the
    /// method names below must match those strings exactly.
    /// </summary>
    public void ErrorSpiral1() {
        ModalPanelDetails myChoice1 = new ModalPanelDetails{
            question = "So yeah just go ahead and close the app, then re-open it, and then it might work. No promises though."
        };
        myChoice1.button1Details = new EventButtonDetails{
            buttonTitle = "OK",
            action = delegate {
                // The 5-second delay means the next dialog appears some time after the press, not
                // immediately.
                Invoke("ErrorSpiral1_2", 5);
            }
        };
        modalPanel.NewChoice(myChoice1);
    }

    public void ErrorSpiral1_2() {
        ModalPanelDetails myChoice2 = new ModalPanelDetails{
            question = "Just so we're clear, you know that pressing the OK button won't close the app, right? You need to do the swipy thingy to close the app."
        };
        myChoice2.button1Details = new EventButtonDetails{
            buttonTitle = "OK",
            action = delegate {
                // The delay shortens to 2.5 seconds here, and later steps use 0.2 seconds.
                Invoke("ErrorSpiral1_3", 2.5f);
            }
        };
        modalPanel.NewChoice(myChoice2);
    }

    public void ErrorSpiral1_3() {
        ModalPanelDetails myChoice3 = new ModalPanelDetails{
            question = "But seriously, please don't click the button. Every time you do I have to respond to it. It's kind of annoying. Especially since I can't help you."
        };
        myChoice3.button1Details = new EventButtonDetails{
            buttonTitle = "NO CLICKY",
            action = delegate {
                Invoke("ErrorSpiral1_4", 0.2f);
            }
        };
        modalPanel.NewChoice(myChoice3);
    }

    public void ErrorSpiral1_4() {
        ModalPanelDetails myChoice4 = new ModalPanelDetails{
            question = "Seriously. Stop it. It's...it's really annoyng. Clearly I have things to fix, I don't need to be sidetracked by your button clicking. I'd really appreciate it if you would just close the app, and try to reopen it at a later time."
        };
        myChoice4.button1Details = new EventButtonDetails{
            buttonTitle = "DON'T CLICK THIS!!",
            action = delegate {
                Invoke("ErrorSpiral1_5", 0.2f);
            }
        };
        modalPanel.NewChoice(myChoice4);
    }

    /// <summary>
    /// Last step of chain 1. It writes "1" under "errorSpiral" so the next ErrorExit OK press takes
    /// chain 2, then shows a dialog with no buttons, which ends the chain.
    /// </summary>
    public void ErrorSpiral1_5() {
        ModalPanelDetails myChoice5 = new ModalPanelDetails{
            question = "Ok fine, now I have to be the mean one and take away your button priviledges. Happy now? This is why we can't have nice buttons."
        };
        gameController.cloudServices.gridDataSet.Put("errorSpiral", "1");
        modalPanel.NoChoice(myChoice5);
    }

    /// <summary>
    /// First step of chain 2, same text as chain 1's opener. Nothing in chain 2 changes
    /// "errorSpiral", so later errors keep leading here while the stored value stays "1".
    /// </summary>
    public void ErrorSpiral2() {
        ModalPanelDetails myChoice1 = new ModalPanelDetails{
            question = "So yeah just go ahead and close the app, then re-open it, and then it might work. No promises though."
        };
        myChoice1.button1Details = new EventButtonDetails{
            buttonTitle = "OK",
            action = delegate {
                Invoke("ErrorSpiral2_2", 5);
            }
        };
        modalPanel.NewChoice(myChoice1);
    }

    public void ErrorSpiral2_2() {
        ModalPanelDetails myChoice1 = new ModalPanelDetails{
            question = "Oh...it's you again...have we not learned our lesson from last time? I suppose it's been a while, so maybe I should give you another chance?"
        };
        myChoice1.button1Details = new EventButtonDetails{
            buttonTitle = "OK",
            action = delegate {
                // Shorter 1-second delay before the next step in this chain.
                Invoke("ErrorSpiral2_3", 1);
            }
        };
        modalPanel.NewChoice(myChoice1);
    }

    public void ErrorSpiral2_3() {
        ModalPanelDetails myChoice1 = new ModalPanelDetails{
            question = "Ok...that one may have been my fault. I know it was a little confusing since I asked you a question, but I didn't want you to click the button. In case it wasn't clear last time, it's pretty annoying, so please don't click it."
        };
        myChoice1.button1Details = new EventButtonDetails{
            buttonTitle = "DON'T CLICK",
            action = delegate {
                Invoke("ErrorSpiral2_4", 0.2f);
            }
        };
        modalPanel.NewChoice(myChoice1);
    }

    /// <summary>
    /// Buttonless end of chain 2; no further Invoke is scheduled.
    /// </summary>
    public void ErrorSpiral2_4() {
        ModalPanelDetails myChoice5 = new ModalPanelDetails{
            question = "Ok. I guess we aren't mature enough yet. Now nobody gets the button."
        };
        modalPanel.NoChoice(myChoice5);
    }

    #endregion
    
    #region TEST_LAMBDA
    
    /// <summary>
    /// Two-button test dialog wired to method-group handlers through UnityAction instead of inline
    /// delegates.
    /// </summary>
    public void TestLambda3() {
        ModalPanelDetails myChoice = new ModalPanelDetails{
            question = "Do you want to create three spheres?"
        };
        myChoice.button1Details = new EventButtonDetails{
            buttonTitle = "Yes Please!",
            action = new UnityAction(TestYesFunction)
        };
        myChoice.button2Details = new EventButtonDetails{
            buttonTitle = "No thanks!",
            action = new UnityAction(TestNoFunction)
        };

        modalPanel.NewChoice(myChoice);
    }
    
    /// <summary>
    /// Test handlers only write to gameController.infoText, so pressing one is visible without
    /// other side effects.
    /// </summary>
    void TestYesFunction() {
        gameController.infoText.text = "Heck, yeah!";
    }
    
    void TestNoFunction() {
        gameController.infoText.text = "Heck, yeah!";
    }
    
    void TestCancelFunction() {
        gameController.infoText.text = "Heck, yeah!";
    }
    
    /// <summary>
    /// Both overloads write the same text to infoText regardless of their GameObject arguments.
    /// </summary>
    void InstantiateObject(GameObject thingToInstantiate) {
        gameController.infoText.text = "Heck, yeah!";
    }
    
    void InstantiateObject(GameObject thingToInstantiate, GameObject thingToInstantiate2) {
        gameController.infoText.text = "Heck, yeah!";
    }

    #endregion
}
