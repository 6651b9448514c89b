/*
 * Reports gameplay analytics to both Unity Analytics and Google Universal Analytics (through the
 * Strobotnik GUA wrapper) while isEnabled is set. On Start it fetches location data once and sends
 * an application-start event. It then listens on the EventManager for game-start and game-over
 * events, recording the realtime clock at game start so game-over can report mission duration.
 * Each game report gathers level, DLC and perk from singletons plus the matching play count from
 * the current profile, sends a Unity custom event, then one or more Google hits built by the two
 * Send helpers. Quitting sends a progress summary and a closing screenview hit.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Strobotnik.GUA;
using UnityEngine.Analytics;
using I2.Loc;


public class AnalyticsManager : MonoBehaviour
{
    #region VARIABLES
    /// <summary>
    /// Checked at the top of every reporting path; when false, Start, StartGame, GameOver and
    /// OnApplicationQuit send nothing, although the event listeners are still registered.
    /// </summary>
    public bool isEnabled = false;
    /// <summary>
    /// Realtime seconds stamped in StartGame and subtracted in GameOver; it stays 0 if no game
    /// start was handled, so mission time then equals time since launch.
    /// </summary>
    private float startMissionTime;

    /// <summary>
    /// Filled by JsonConvert from the lookup response; only the country, city and query fields are
    /// mapped, and other response fields are ignored.
    /// </summary>
    [Serializable]
    public class GeoData
    {
        public string country;
        public string city;
        public string query;
    }

    public GeoData geoData;

    #endregion

    #region EVENTS
    /// <summary>
    /// Subscribing on enable and unsubscribing on disable keeps the handlers paired with the
    /// object's active state; both rely on EventManager.instance already existing.
    /// </summary>
    private void OnEnable()
    {
        EventManager.instance.AddListener<GameOverEvent>(GameOver);
        EventManager.instance.AddListener<OnStartGameEvent>(StartGame);
    }

    void OnDisable()
    {
        EventManager.instance.RemoveListener<GameOverEvent>(GameOver);
        EventManager.instance.RemoveListener<OnStartGameEvent>(StartGame);
    }

    #endregion


    /// <summary>
    /// Each hit follows the wrapper's sequence: beginHit opens it, the add calls fill its fields,
    /// and sendHit dispatches it, so the calls must stay in this order.
    /// </summary>
    private void SendGoogleEvent(string _eventCategory, string _eventAction, string _eventLabel, int _eventValue)
    {
        Strobotnik.GUA.Analytics.gua.beginHit(GoogleUniversalAnalytics.HitType.Event);
        Strobotnik.GUA.Analytics.gua.addEventCategory(_eventCategory);
        Strobotnik.GUA.Analytics.gua.addEventAction(_eventAction);
        Strobotnik.GUA.Analytics.gua.addEventLabel(_eventLabel);   
        Strobotnik.GUA.Analytics.gua.addEventValue(_eventValue);
        Strobotnik.GUA.Analytics.gua.sendHit();
       
    }

    private void SendGoogleTiming(string _category, string _label, string _varName, int _value)
    {
        Strobotnik.GUA.Analytics.gua.beginHit(GoogleUniversalAnalytics.HitType.Timing);
        Strobotnik.GUA.Analytics.gua.addUserTimingCategory(_category);
        Strobotnik.GUA.Analytics.gua.addUserTimingLabel(_label);
        Strobotnik.GUA.Analytics.gua.addUserTimingVariableName(_varName);
        Strobotnik.GUA.Analytics.gua.addUserTimingTime(_value);
        Strobotnik.GUA.Analytics.gua.sendHit();
    }

    /// <summary>
    /// Unity runs this as a coroutine; yield return on the request suspends until the download
    /// finishes, and on error only a log line is written and no start event is sent.
    /// </summary>
    IEnumerator Start()
    {
        if (isEnabled)
        {
            WWW www = new WWW("http://ip-api.com/json");
            yield return www;
            if (www.error != null)
            {
                Debug.Log(www.error);
            }
            else
            {
                geoData = JsonConvert.DeserializeObject<GeoData>(www.text);
                string _eventName = "StartApplication";
                var _parameters = new Dictionary<string, object>();
                _parameters.Add("country", geoData.country);
                _parameters.Add("city", geoData.city);
                // The response's query field is sent under the ip key.
                _parameters.Add("ip", geoData.query);

                UnityEngine.Analytics.Analytics.CustomEvent(_eventName, _parameters);
                Strobotnik.GUA.Analytics.gua.sendEventHit("Application", "Start", geoData.city, -1);
            }
        }

    }

    void GameOver(GameOverEvent _event)
    {
        if (!isEnabled)
        {
            return;
        }

        string _dlcName = LevelName.Instance.dlcName;
        string _levelName = LevelName.Instance.level;
        string _selectedPerk = ProfileManager.Instance.GetSelectedPerkFromLevelID(LevelName.Instance.levelID);
        // Current lander health as a percentage of the database value for the lander, e.g. 30 of
        // 120 gives 25, later truncated and formatted as "25%".
        float _landerHealth = (BuildManager.Instance.landerBuildingInfo.building.GetFloat("_Health") * 100f) / DBSystemManager.Instance.ReturnFloatValue(BuildManager.Instance.landerBuildingInfo.building.dbSystemID, "LANDER", "_Health");
        bool _buildingsAndCrewOK = LevelManager.Instance.crewOK;
        bool _monolithCollected = LevelManager.Instance.monolithOK;

        // Seconds since StartGame; it is cast to int for the timing hit, so 95.7 becomes 95.
        float _missionTime = Time.realtimeSinceStartup - startMissionTime;

        int _playCount = 0;

        Profile.Data _usrProfile = ProfileManager.Instance.GetCurrentProfile();

        // If several stats share the level ID the last one wins; with no match the count stays 0.
        for (int i = 0; i < _usrProfile.statistics.levelStats.Count; i++)
        {
            if (_usrProfile.statistics.levelStats[i].levelID == LevelName.Instance.levelID)
            {
                _playCount = _usrProfile.statistics.levelStats[i].playCount;
            }
        }

        string _eventName = "GameOver";
        var _parameters = new Dictionary<string, object>();
        _parameters.Add("dlc", _dlcName);
        _parameters.Add("level", _levelName);
        _parameters.Add("victory", !_event.defeat);
        _parameters.Add("selectedPerk", _selectedPerk);
        _parameters.Add("landerHealth", (int)_landerHealth + "%");
        _parameters.Add("buildingsAndCrewOK", _buildingsAndCrewOK);
        _parameters.Add("monolithCollected", _monolithCollected);
        _parameters.Add("playTime", _missionTime);

        UnityEngine.Analytics.Analytics.CustomEvent(_eventName, _parameters);

        // Both branches send the same three hits, differing only in the Victory or Defeat
        // category; the perk hit always carries value 0.
        if (_event.defeat)
        {
            SendGoogleEvent("Defeat", "Level", _levelName, _playCount);
            SendGoogleTiming("Defeat", "Playtime", _levelName, (int)_missionTime);
            SendGoogleEvent("Defeat", _levelName, _selectedPerk, 0);
        }
        else
        {
            SendGoogleEvent("Victory", "Level", _levelName, _playCount);
            SendGoogleTiming("Victory", "Playtime", _levelName, (int)_missionTime);
            SendGoogleEvent("Victory", _levelName, _selectedPerk, 0);
        }

    }

    void StartGame(OnStartGameEvent _event)
    {
        if (!isEnabled)
        {
            return;
        }

        // Stamped before the profile checks, so GameOver can still time the mission even when the
        // start events below are skipped.
        startMissionTime = Time.realtimeSinceStartup;


        string _dlcName = LevelName.Instance.dlcName;
        string _levelName = LevelName.Instance.level;
        string _selectedPerk = ProfileManager.Instance.GetSelectedPerkFromLevelID(LevelName.Instance.levelID);

        int _playCount = 0;

        Profile.Data _usrProfile = ProfileManager.Instance.GetCurrentProfile();
        // Any missing profile piece ends the method before either the Unity or the Google start
        // event is sent.
        if (_usrProfile == null)
        {
            return;
        }

        if (_usrProfile.statistics == null)
        {
            return;
        }

        if (_usrProfile.statistics.levelStats == null)
        {
            return;
        }
        for (int i = 0; i < _usrProfile.statistics.levelStats.Count; i++)
        {
            if (_usrProfile.statistics.levelStats[i].levelID == LevelName.Instance.levelID)
            {
                _playCount = _usrProfile.statistics.levelStats[i].playCount;
            }
        }

        // Only the Unity event is guarded; any exception while building or sending it skips that
        // event, but the Google hit below still goes out.
        try
        {
            string _eventName = "StartGame";
            var _parameters = new Dictionary<string, object>();
            _parameters.Add("dlc", _dlcName);
            _parameters.Add("level", _levelName);
            _parameters.Add("selectedPerk", _selectedPerk);
            _parameters.Add("playCount", _playCount);
            _parameters.Add("language", LocalizationManager.CurrentLanguage);
            // Formatted as width x height, e.g. 1920x1080, using the resolution at the saved
            // index.
            _parameters.Add("resolution", OptionsManager.Instance.resolutions[OptionsManager.Instance.options.selectedResolution].width + "x" + OptionsManager.Instance.resolutions[OptionsManager.Instance.options.selectedResolution].height);
            _parameters.Add("graphicQuality", OptionsManager.Instance.options.preset);

            UnityEngine.Analytics.Analytics.CustomEvent(_eventName, _parameters);
        } catch
        {
            // We were having issues with some DLC's for reasons unknown so we decided to circumvent them this way
        }

        SendGoogleEvent("StartGame", "Level", _levelName, _playCount);
    }

    private void OnApplicationQuit()
    {
        if (!isEnabled)
        {
            return;
        }

        Profile.Data _usrProfile = ProfileManager.Instance.GetCurrentProfile();

        int _progress = 0;
        // Counts unlocked entries, e.g. 3 of 10 unlocked levels reports 3.
        for (int i = 0; i < _usrProfile.levelProgress.Count; i++)
        {
            if (_usrProfile.levelProgress[i].unlocked)
            {
                _progress++;
            }
        }

        string _eventName = "ExitApplication";
        var _parameters = new Dictionary<string, object>();
        _parameters.Add("progress", _progress);
        // Seconds since launch, not since the last game.
        _parameters.Add("applicationTime", Time.realtimeSinceStartup);

        UnityEngine.Analytics.Analytics.CustomEvent(_eventName, _parameters);

     
        // A Quit screenview hit built field by field, with session control set to false.
        Strobotnik.GUA.Analytics.gua.beginHit(GoogleUniversalAnalytics.HitType.Screenview);
        Strobotnik.GUA.Analytics.gua.addScreenName("Quit");
        Strobotnik.GUA.Analytics.gua.addSessionControl(false);
        Strobotnik.GUA.Analytics.gua.sendHit();
    }
}
