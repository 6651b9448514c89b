using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Valve.VR;
using Steamworks;
using DarkTonic.MasterAudio;

/// <summary>
/// Hides the screenshot-mode UI while the screenshot key is held and takes the shot on release. It
/// uses the Steam overlay when Steam is running.
/// </summary>
public class ScreenshotManager : MonoBehaviour
{

    private int superSize;
    private bool bugreportActive;
    private bool isScreenshotModeActive;
    private KeyInput screenshotKey;

    private string folderName = "Screenshots";

    private void OnEnable()
    {
        EventManager.instance.AddListener<BugreporterEvent>(BugreportEvent);
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveListener<BugreporterEvent>(BugreportEvent);
    }

    private void BugreportEvent(BugreporterEvent _event)
    {
        bugreportActive = _event.enabled;
    }

    private void Start()
    {
        screenshotKey = new KeyInput("SCREENSHOTKEY");
    }

    void LateUpdate()
    {
        if ((SceneManager.GetActiveScene().name != "MARSFORM") && screenshotKey.CheckKeyDown() && !bugreportActive)
        {
            if (UIManager.Instance != null)
            {
                // Remembers whether the UI was showing, so WaitForScreenshot only brings it back
                // if it was.
                isScreenshotModeActive = UIManager.Instance.screenshotMode.gameObject.activeSelf;
                UIManager.Instance.screenshotMode.gameObject.SetActive(false);
            }
            EventManager.instance.Raise(new AchievementEvent("ACH_TAKESCREENSHOT"));
        }

        if (screenshotKey.CheckKeyUp() && !bugreportActive)
        {
            StartCoroutine(WaitForScreenshot());
            MasterAudio.PlaySoundAndForget("CameraShutter");
            if (SteamManager.Initialized)
            {
                // Triggers the Steam Overlay to take a screenshot
                SteamScreenshots.TriggerScreenshot();
            }
            else
            {
                // Takes a screenshot without the Steam Overlay
                TakeScreenshot();
            }
        }
    }

    /// <summary>
    /// Captures a screenshot and saves it as a PNG file.
    /// </summary>
    /// <remarks>
    /// The screenshot is captured using Unity's ScreenCapture class and saved in the Screenshots 
    /// folder under the streaming assets path. If the Screenshots folder doesn't exist, it is created.
    /// The file name is generated based on the current frame count.
    /// </remarks>
    private void TakeScreenshot()
    {
        Scene _scene = SceneManager.GetActiveScene();
        if (_scene.name == "01_main")
        {
            return;
        }
        string directoryPath = Path.Combine(Application.streamingAssetsPath, folderName);
        if (!Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
        }

        // The frame count is padded to four digits, so frame 87 gives "0087 shot.png". Larger
        // counts simply use more digits.
        var filename = string.Format("{0}/{1:D04} shot.png", directoryPath, Time.frameCount);
        ScreenCapture.CaptureScreenshot(filename, superSize);
        Debug.Log("Screenshot captured");
        EventManager.instance.Raise(new AchievementEvent("ACH_TAKESCREENSHOT"));
    }

    private IEnumerator WaitForScreenshot()
    {
        // Uses realtime, so the UI returns after half a second even when game time is paused or
        // scaled.
        yield return new WaitForSecondsRealtime(0.5f);
        if (!DebugManager.isDebugModeEnabled && isScreenshotModeActive)
        {
            UIManager.Instance.screenshotMode.gameObject.SetActive(true);
        }
    }
}
