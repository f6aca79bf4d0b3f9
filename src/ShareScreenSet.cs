/*
 * Renders the assigned camera into a square render texture as wide as the screen. It then copies
 * the result into a new Texture2D, which the caller owns and must destroy.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class ShareScreenSet : MonoBehaviour
{
    public static ShareScreenSet Inst { get; private set; }

    public Camera cam;
    public Text scoreText;

    void Awake()
    {
        Inst = this;
    }

    public Texture2D TakeScreenShot()
    {
        //Create the RenderTexture
        int screenWidth = Screen.width;
        cam.rect = new Rect(0, 0, screenWidth, screenWidth);
        RenderTexture rt = new RenderTexture(screenWidth, screenWidth, 24);
        // ReadPixels reads from RenderTexture.active, so the texture is made active before
        // rendering.
        RenderTexture.active = rt;

        float camFov = cam.fieldOfView;

        //Render and take screenshot
        cam.targetTexture = rt;
        cam.Render();
        // The target is cleared after Render so the camera renders normally again.
        cam.targetTexture = null;
        Texture2D screenshot = new Texture2D(screenWidth, screenWidth, TextureFormat.ARGB32, false);
        screenshot.ReadPixels(new Rect(0f, 0f, screenWidth, screenWidth), 0, 0, false);
        screenshot.Apply();

        //Restore some values
        cam.fieldOfView = camFov;
        // Only the render texture is destroyed here; the returned screenshot remains.
        Destroy(rt);

        return screenshot;
    }
}
