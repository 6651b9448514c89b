using System;
using System.Text;
using UnityEngine;
using Steamworks;

//
// The SteamManager provides a base implementation of Steamworks.NET on which you can build upon.
// It handles the basics of starting up and shutting down the SteamAPI for use.
//
[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
    private static SteamManager s_instance;
    public bool gameIsValid = true;

    private uint appID = 0;
    private uint appDemoID = 0;

    private static bool s_EverInitialized;
    private bool m_bInitialized;
    private SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;

    /// <summary>
    /// Reading Instance or Initialized with no live instance creates a new SteamManager.
    /// AddComponent runs Awake at once, and Awake registers it.
    /// </summary>
    public static SteamManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                return new GameObject("SteamManager").AddComponent<SteamManager>();
            }
            else
            {
                return s_instance;
            }
        }
    }

    public static bool Initialized
    {
        get
        {
            return Instance.m_bInitialized;
        }
    }

    static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText)
    {
        Debug.LogWarning(pchDebugText);
    }

    void Awake()
    {
        // Only one instance of SteamManager at a time!
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;

        if (s_EverInitialized)
        {
            // This is almost always an error.
            // The most common case where this happens is when SteamManager gets destroyed because of Application.Quit(),
            // and then some Steamworks code in some other OnDestroy gets called afterwards, creating a new SteamManager.
            // You should never call Steamworks functions in OnDestroy, always prefer OnDisable if you need such a function.
            throw new System.Exception("Tried to Initialize the SteamAPI twice in one session!");
        }

        // We want our SteamManager Instance to persist across scenes.
        DontDestroyOnLoad(this);

        // With Steam deactivated, no Steam call is made. m_bInitialized stays false, so LateUpdate
        // and OnDestroy skip Steam, and gameIsValid keeps its default of true.
        if (DebugManager.Instance.deactivateSteam)
        {
            return;
        }

        try
        {
            // If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the
            // Steam client and also launches this game again if the User owns it. This can act as a rudimentary form of DRM.

            // Once you get a Steam AppID assigned by Valve, you need to replace AppId_t.Invalid with it and
            // remove steam_appid.txt from the game depot.
            if (SteamAPI.RestartAppIfNecessary(AppId_t.Invalid))
            {
                Application.Quit();
                return;
            }
        }
        catch (DllNotFoundException e)
        { // We catch this exception here, as it will be the first occurrence of it.
            Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);
            Application.Quit();
            return;
        }
        gameIsValid = true;

        // Initializes the Steamworks API.
        // If this returns false then this indicates one of the following conditions:
        // [*] The Steam client isn't running. A running Steam client is required to provide implementations of the various Steamworks interfaces.
        // [*] The Steam client couldn't determine the App ID of game. If you're running your application from the executable or debugger directly then you must have a [code-inline]steam_appid.txt[/code-inline] in your game directory next to the executable, with your app ID in it and nothing else. Steam will look for this file in the current working directory. If you are running your executable from a different directory you may need to relocate the [code-inline]steam_appid.txt[/code-inline] file.
        // [*] Your application is not running under the same OS user context as the Steam client, such as a different user or administration access level.
        // [*] Ensure that you own a license for the App ID on the currently active Steam account. Your game must show up in your Steam library.
        // [*] Your App ID is not completely set up, i.e. in Release State: Unavailable, or it's missing default packages.
        // Valve's documentation for this is located here:
        // https://partner.steamgames.com/doc/sdk/api#initialization_and_shutdown
        m_bInitialized = SteamAPI.Init();

        bool isPurchased = false;

        // A failed init returns before s_EverInitialized is set. For the full version, validity
        // falls back to a flag stored on an earlier run where Steam confirmed the subscription;
        // without that flag, gameIsValid is false. Demo builds skip this check.
        if (!m_bInitialized)
        {
            Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);
            if (!DebugManager.Instance.demoVersion)
            {
                string isValid = PlayerPrefs.GetString("valnenex.MarZRising.isValid");
                var decodedIsValid = EncryptDecrypt(isValid);

                if (decodedIsValid == "YES")
                {
                    Debug.Log("Game is valid");
                    isPurchased = true;
                    gameIsValid = true;
                }

                if (!isPurchased)
                {
                    gameIsValid = false;
                }
            }
            return;
        }

        if (!DebugManager.Instance.demoVersion)
        {
            bool bIsSubscribed = SteamApps.BIsSubscribed();
            Debug.Log("Steam init OK - App is subscribed " + bIsSubscribed);

            if (bIsSubscribed)
            {
                // Stores the encoded flag that the branch above reads when SteamAPI.Init fails on
                // a later start.
                PlayerPrefs.SetString("valnenex.MarZRising.isValid", EncryptDecrypt("YES"));
                gameIsValid = true;
            }
            else
            {
                Debug.LogError("Game is not subscribed");
                if (!isPurchased)
                {
                    gameIsValid = false;
                }
            }
        }

        // Reached only after a successful SteamAPI.Init.
        s_EverInitialized = true;
    }

    // This should only ever get called on first load and after an Assembly reload, You should never Disable the Steamworks Manager yourself.
    void OnEnable()
    {
        // Statics are reset by an assembly reload, so the surviving component registers itself
        // again here.
        if (s_instance == null)
        {
            s_instance = this;
        }

        if (!m_bInitialized)
        {
            return;
        }

        if (m_SteamAPIWarningMessageHook == null)
        {
            // Set up our callback to receive warning messages from Steam.
            // You must launch with "-debug_steamapi" in the launch args to receive warnings.
            m_SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
            SteamClient.SetWarningMessageHook(m_SteamAPIWarningMessageHook);
        }
        Debug.Log("Game Version: " + DebugManager.Instance.version + " Press Version: " + DebugManager.Instance.pressVersion);
    }

    void OnDisable()
    {
    }

    void LateUpdate()
    {
        // Steam callbacks are pumped only after a successful Init.
        if (!m_bInitialized)
        {
            return;
        }

        // Run Steam client callbacks
        SteamAPI.RunCallbacks();
    }

    // We should only ever have one instance of SteamManager running, and we only allow for one instance of the SteamAPI to be initialized.
    // However, it is still possible to delete that instance while the app is running, so we make sure to clear out static members which need to be reinitialized.
    void OnDestroy()
    {
        // A duplicate destroyed in Awake must not clear the registered instance or shut down the
        // API.
        if (s_instance != this)
        {
            return;
        }

        s_instance = null;

        if (!m_bInitialized)
        {
            return;
        }

        SteamAPI.Shutdown();
    }

    /// <summary>
    /// XORs each character with a fixed key. Applying it twice gives back the input, so the same
    /// method encodes and decodes.
    /// </summary>
    private string EncryptDecrypt(string _text)
    {
        int _key = 129;
        StringBuilder _inSb = new StringBuilder(_text);
        StringBuilder _outSb = new StringBuilder(_text.Length);
        char _c;
        for (int i = 0; i < _text.Length; i++)
        {
            _c = _inSb[i];
            _c = (char)(_c ^ _key);
            _outSb.Append(_c);
        }
        return _outSb.ToString();
    }
}
