/*
 * Shares a screenshot together with a text. ShareScreenshot captures a square image through
 * ShareScreenSet, writes it as a PNG to persistent storage in place of any earlier file, and
 * passes the path and text to NativeShare once the file exists. PermissionCallback repeats the
 * same capture only for the string "true", and logs a separate analytics event otherwise.
 */
using ZaldeVo;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Analytics;

public class ShareScreenButton : MonoBehaviour
{
    private string screenshotName = "screenshot.png";  //here we are creating a name for the screenshot

    [TextArea] public string screenshotText;
    public string appStoreId;
    private string screenShotPath;
    private string text;

    //This function gets called by an event in screenshot sharing button
    public void ShareScreenshot()
    {
        screenShotPath = Application.persistentDataPath + "/" + screenshotName;
        // The 0 fills a {0} placeholder in screenshotText, if it has one.
        text = string.Format(screenshotText, 0);
        text += " http://play.google.com/store/apps/details?id=" + Application.identifier;

        // Delete screenshot if it exists
        if (File.Exists(screenShotPath))
        {
            File.Delete(screenShotPath);
        }

        var screenshot = ShareScreenSet.Inst.TakeScreenShot();
        var bytes = screenshot.EncodeToPNG();
        // The PNG bytes already hold the image, so the texture is destroyed before writing.
        Destroy(screenshot);
        File.WriteAllBytes(screenShotPath, bytes);

        StartCoroutine(DelayedShare(screenShotPath, text));
        // The success event is sent as soon as sharing is scheduled, not when it completes.
        Analytics.CustomEvent("ShareButton_Pressed_Success");
    }

    void PermissionCallback(string permissionWasGranted)
    {
        Debug.Log("Callback.permissionWasGranted = " + permissionWasGranted);
        // The permission result arrives as a string, so only the exact text "true" counts as
        // granted.
        if (permissionWasGranted == "true")
        {

            // Delete screenshot if it exists
            if (File.Exists(screenShotPath))
            {
                File.Delete(screenShotPath);
            }

            var screenshot = ShareScreenSet.Inst.TakeScreenShot();
            var bytes = screenshot.EncodeToPNG();
            Destroy(screenshot);
            File.WriteAllBytes(screenShotPath, bytes);

            StartCoroutine(DelayedShare(screenShotPath, text));
            Analytics.CustomEvent("ShareButton_Pressed_Success");
        }
        else
        {
            Analytics.CustomEvent("ShareButton_Pressed_Permission_Fail");
        }
    }

    private IEnumerator DelayedShare(string screenShotPath, string text)
    {
        // Wait until the file is there
        while (!File.Exists(screenShotPath))
        {
            // Real-time waits keep the polling going even when timeScale is 0.
            yield return new WaitForSecondsRealtime(0.05f);
        }
        NativeShare.Share(text, screenShotPath, "", "", "image/png", true, "");
    }
}
