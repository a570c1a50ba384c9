/*
 * Drives a single panel that is reused for login, account creation, password reset and password
 * change. Init stores the requested section in state, lets a GoTo method decide which inputs and
 * buttons are visible, and then sets the error text and email. Each submit handler checks the
 * required fields, hashes passwords salted with the email, and passes the request to
 * cloudServices.lambdaServices. Most handlers show the loading panel and hide this one without
 * waiting for a result. ChangePassword reads state and tempResetPassword to pick between its two
 * paths.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Security.Cryptography;

public class LoginPanelManager : MonoBehaviour {
    public Button loginSubmitButton;
    public Button resetPasswordButton;
    public Button changePasswordButton;
    public Button registerSubmitButton;
    public Button changePasswordSubmitButton;
    public Button newGameButton;
    public Button closeButton;
    public InputField emailInput;
    public InputField passwordInput;
    public InputField newPasswordInput;
    public Text titleText;
    public Text errorText;
    public Text passwordLabelText;
    public CloudServicesManager cloudServices;

    [ReadOnly]
    public string tempResetPassword = string.Empty;
    [ReadOnly]
    public string state = string.Empty;


    /// <summary>
    /// Fields are wiped only when no error string is given, so reopening after a failure keeps what
    /// the user typed. An unknown section still sets state but leaves visibility unchanged.
    /// </summary>
    public void Init(string section, string errorString = "") {
        state = section;

        if (string.IsNullOrEmpty(errorString)) {
            ResetAllFields();
        }

        switch (section) {
            case "login":
                GoToLogin(false);
                break;
            case "login-force":
                GoToLogin(true);
                break;
            case "register":
                GoToRegister();
                break;
            case "change-after-reset":
                GoToChangePassword(true);
                break;
            case "change":
                GoToChangePassword(false);
                break;
        }

        // Only the "email-not-validated" code is translated; any other string is shown as is, and
        // an empty one clears the error.
        errorText.text = errorString == "email-not-validated" ? "Email address not validated!\nCheck your email to validate!" : errorString;
        // Runs after the possible reset, so a stored email refills the cleared field.
        SetEmailInput();

        gameObject.SetActive(true);
    }

    public void SetEmailInput() {
        // The stored "loginEmail" value wins; when it is empty or missing, the typed email is
        // kept.
        emailInput.text = string.IsNullOrEmpty(cloudServices.gridDataSet.Get("loginEmail")) ? emailInput.text : cloudServices.gridDataSet.Get("loginEmail");
    }

    public string GetPasswordHash() {
        string pwHash = SHA1Util.SHA512HashStringForUTF8String(passwordInput.text + emailInput.text);
        return pwHash;
    }

    public string GetNewPasswordHash() {
        string pwHash = SHA1Util.SHA512HashStringForUTF8String(newPasswordInput.text + emailInput.text);
        return pwHash;
    }

    public void Login() {
        if (string.IsNullOrEmpty(emailInput.text) || string.IsNullOrEmpty(passwordInput.text)) {
            errorText.text = "Email and Password fields required";
        } else {
            string btgToken = string.Empty;
            // A 10-character password starting with "GRID" also produces a token from characters 4
            // to 9, so "GRIDabc123" gives "abc123". The full text is still hashed as the password.
            if (passwordInput.text.Length == 10 && passwordInput.text.Substring(0, 4) == "GRID") {
                btgToken = passwordInput.text.Substring(4, 6);
            }

            LoadingPanelManager.instance.Show("Attempting to login...");
            cloudServices.lambdaServices.DeveloperAuth(true, emailInput.text, btgToken, GetPasswordHash());
            // The panel hides as soon as the request is sent, without waiting for its result.
            gameObject.SetActive(false);
        }
    }

    public void GoToLogin(bool forceLogin) {
        titleText.text = "Login";
        passwordLabelText.text = "Password";

        newPasswordInput.gameObject.SetActive(false);
        emailInput.gameObject.SetActive(true);
        loginSubmitButton.gameObject.SetActive(true);
        resetPasswordButton.gameObject.SetActive(true);
        changePasswordButton.gameObject.SetActive(false);
        registerSubmitButton.gameObject.SetActive(false);
        changePasswordSubmitButton.gameObject.SetActive(false);
        // A forced login swaps the close button for the new-game button, so the panel cannot be
        // dismissed without a choice.
        newGameButton.gameObject.SetActive(forceLogin);
        closeButton.gameObject.SetActive(!forceLogin);
    }

    public void Register() {
        if (string.IsNullOrEmpty(emailInput.text) || string.IsNullOrEmpty(passwordInput.text)) {
            errorText.text = "Email and Password fields required!";
        } else {
            // The delegate runs only when the modal's action is taken, and it reads
            // emailInput.text at that moment, not when Register was called.
            UnityAction buttonAction = delegate {
                LoadingPanelManager.instance.Show("Attempting to create new account...");
                registerSubmitButton.interactable = true;
                cloudServices.lambdaServices.CreateAccount(emailInput.text, GetPasswordHash());
            };
            // Asks for confirmation first and shows the email in blue, because the account cannot
            // log in until that address is confirmed.
            cloudServices.uiController.modalPanelGenerator.GenericAction("Create account and save game progress" + (string.IsNullOrEmpty(emailInput.text) ? "" : " with email address: " + ColorPalette.SetTextBlue(emailInput.text)) + " ?\n\nYou will not be able to login to continue your progress until your email address is confirmed, so make sure your email address is correct!", buttonAction);
        }
    }

    public void GoToRegister() {
        titleText.text = "Create Account";
        passwordLabelText.text = "Password";

        newPasswordInput.gameObject.SetActive(false);
        emailInput.gameObject.SetActive(true);
        loginSubmitButton.gameObject.SetActive(false);
        resetPasswordButton.gameObject.SetActive(false);
        changePasswordButton.gameObject.SetActive(false);
        registerSubmitButton.gameObject.SetActive(true);
        changePasswordSubmitButton.gameObject.SetActive(false);
        newGameButton.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(true);
    }

    public void ChangePassword() {
        if (string.IsNullOrEmpty(newPasswordInput.text) || string.IsNullOrEmpty(passwordInput.text)) {
            errorText.text = "Both Password fields required!";
        } else {
            changePasswordSubmitButton.interactable = true;
            //user must reset password first
            if (state == "change-after-reset") {
                // In this mode the label reads "Confirm New Password", so both fields hold the new
                // password and must match. The old credential is tempResetPassword, sent as stored
                // rather than hashed.
                if (newPasswordInput.text == passwordInput.text) {
                    cloudServices.lambdaServices.ChangePassword(emailInput.text, tempResetPassword, GetNewPasswordHash(), true);
                } else {
                    errorText.text = "Passwords must match!";
                }

            } else {
                // Otherwise passwordInput holds the current password, hashed with the email like
                // the new one.
                cloudServices.lambdaServices.ChangePassword(emailInput.text, GetPasswordHash(), GetNewPasswordHash(), false);
            }
        }
    }

    public void GoToChangePassword(bool forceChange) {
        titleText.text = "Change Password";
        passwordLabelText.text = (forceChange ? "Confirm New" : "Current") + " Password";

        newPasswordInput.gameObject.SetActive(true);
        // The email field is hidden here, but its text is still used for salting both hashes, so
        // it must already be filled, for example by SetEmailInput.
        emailInput.gameObject.SetActive(false);
        loginSubmitButton.gameObject.SetActive(false);
        resetPasswordButton.gameObject.SetActive(false);
        changePasswordButton.gameObject.SetActive(false);
        registerSubmitButton.gameObject.SetActive(false);
        changePasswordSubmitButton.gameObject.SetActive(true);
        newGameButton.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(!forceChange);
    }

    public void ResetPassword() {
        if (string.IsNullOrEmpty(emailInput.text)) {
            errorText.text = "Email field required to reset password!";
        } else {
            LoadingPanelManager.instance.Show("Attempting to reset password...");
            // Needs only the email; the panel hides right after the request.
            cloudServices.lambdaServices.ResetAccountPassword(emailInput.text);
            gameObject.SetActive(false);
        }
    }

    public void StartNewGame() {
        // Logs out through cloud services and simply closes the panel.
        cloudServices.LogOut();
        gameObject.SetActive(false);
    }

    private void ResetAllFields() {
        emailInput.text = string.Empty;
        passwordInput.text = string.Empty;
        newPasswordInput.text = string.Empty;
    }
}
