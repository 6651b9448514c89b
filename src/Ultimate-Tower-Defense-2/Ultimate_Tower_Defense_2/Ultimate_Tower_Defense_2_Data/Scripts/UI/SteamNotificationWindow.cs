/*
 * If SteamManager reports the game as invalid, shows a blocking notice and starts a 30-second
 * countdown, then quits. Exit quits at once.
 */
using UnityEngine;
using TMPro;
using I2.Loc;

public class SteamNotificationWindow : MonoBehaviour {

    public CanvasGroup group;
    public TextMeshProUGUI txt;
    public TextMeshProUGUI countdownTxt;

    private bool timerActive;
    /// <summary>
    /// Only counts down while timerActive; the label truncates, e.g. 12.7 shows as 12.
    /// </summary>
    private float countdown = 30f;

    private void Start()
    {
        if (!SteamManager.Instance.gameIsValid)
        {
            group.alpha = 1;
            group.interactable = true;
            group.blocksRaycasts = true;

            timerActive = true;
            txt.text = LocalizationManager.GetTranslation("Credits/STEAMDRMNOTIFICATION1");
        }
    }

    private void Update()
    {
        if (timerActive)
        {
            countdown -= Time.deltaTime;
            countdownTxt.text = LocalizationManager.GetTranslation("Global/STEAMDRMNOTIFICATION2") + " " + ((int)countdown).ToString();

            // Quits once the countdown reaches zero or below.
            if(countdown <= 0)
            {
                Application.Quit();
            }
        }
    }

    public void Exit()
    {
        Application.Quit();
    }
}
