// Stand-in for Prime31's EtceteraAndroid: the device's dialogs, composers, web view and store page.
// There is no device and no one to answer, so each call is logged and nothing opens.
using UnityEngine;

public static class EtceteraAndroid
{
    public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
    {
        Debug.Log("EtceteraAndroid stand-in: email composer not opened: to=" + toAddress + " subject=" + subject);
    }

    public static bool isSMSComposerAvailable()
    {
        return false;
    }

    public static void showSMSComposer(string body)
    {
        Debug.Log("EtceteraAndroid stand-in: SMS composer not opened");
    }

    public static void showWebView(string url)
    {
        Debug.Log("EtceteraAndroid stand-in: web view not opened: " + url);
    }

    public static void openReviewPageInPlayStore(bool forceBrowser)
    {
        Debug.Log("EtceteraAndroid stand-in: store review page not opened");
    }

    public static void showAlert(string title, string message, string positiveButton)
    {
        Debug.Log("EtceteraAndroid stand-in: alert not shown: " + title + ": " + message);
    }

    public static void askForReviewNow(string title, string message, bool isAmazonAppStore)
    {
        Debug.Log("EtceteraAndroid stand-in: review request not shown: " + title + ": " + message);
    }
}
