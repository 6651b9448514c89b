/*
 * Lazily created persistent singleton. While F8 is held it switches the I2 localization language
 * to English, and it restores the previous language on release.
 */
using UnityEngine;

public class LanguageSwitcher : MonoBehaviour
{
    public static LanguageSwitcher instance;

    public static LanguageSwitcher Instance
    {
        get
        {
            if (instance == null)
            {
                // Prefers an existing component in the scene, and creates a new host object only
                // when none is found.
                instance = FindObjectOfType(typeof(LanguageSwitcher)) as LanguageSwitcher;
                if (instance == null)
                    instance = new GameObject("_LanguageSwitcher").AddComponent<LanguageSwitcher>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        DontDestroyOnLoad(this);
    }

    private bool switched;
    private string originalLanguage = "English";
    private string lastLanguage = string.Empty;

    private void Update()
    {
        // GetKey is true every frame, so switched makes the swap run once per hold. Without it,
        // lastLanguage would be overwritten with English on the second frame.
        if (Input.GetKey(KeyCode.F8) && !switched)
        {
            switched = true;
            lastLanguage = I2.Loc.LocalizationManager.CurrentLanguage;
            I2.Loc.LocalizationManager.CurrentLanguage = originalLanguage;
        }

        if (Input.GetKeyUp(KeyCode.F8))
        {
            switched = false;
            // Restores the language captured when the key went down.
            I2.Loc.LocalizationManager.CurrentLanguage = lastLanguage;
        }
    }
}
