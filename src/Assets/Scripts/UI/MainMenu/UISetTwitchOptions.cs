/*
 * Setters for the streaming chat options held by OptionsManager. The channel and token setters
 * save options at once, while SetTwitchMode only flips the flag, without saving or calling Apply.
 */
using UnityEngine;

public class UISetTwitchOptions : MonoBehaviour
{
    public void SetTwitchMode()
    {
        OptionsManager.Instance.options.twitchModeActive = !OptionsManager.Instance.options.twitchModeActive;
    }

    public void SetTwitchChannel(string _value)
    {
        OptionsManager.Instance.options.twitchChannelName = _value;
        OptionsManager.Instance.SaveOptions();
    }

       public void SetTwitchOAuth(string _value)
    {
        OptionsManager.Instance.options.twitchOAuth = _value;
        OptionsManager.Instance.SaveOptions();
    }

    public void OpenTwitchTokenGenerator()
    {
        // Opens the external token generator page with the system's default URL handler.
        Application.OpenURL("https://twitchapps.com/tmi/");
    }
}
