/*
 * Opens the device's mail client with a prefilled bug report: the fixed recipient, subject and
 * opening sentence are each escaped, then joined into one mailto URL.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmailService : MonoBehaviour {

    //These are indirect references that don't work on the prefab, need to set in scene per instance
    public CloudServicesManager cloudServices;

    public void SendBugEmail () {

        string address = "thegrid@studio.example";
        string subject = "THE GRID - Bug Report";
        string body = "Hey Sam! I found a bug. The bug occured when I ";

        SendEmail(address, subject, body);
    }

    public void SendEmail(string address, string subject, string body)
    {
        address = MyEscapeURL(address);
        subject = MyEscapeURL(subject);
        body = MyEscapeURL(body);
        Application.OpenURL("mailto:" + address + "?subject=" + subject + "&body=" + body);
    }

    private string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
}
