/*
 * Copies build-lock settings from DebugManager on Awake. When the lock check is on, it runs Check
 * once. Check turns the current date into a number and compares it with the kill value. When that
 * number is greater, it deletes content folders under streaming assets (outside the editor) and
 * then shows a lock overlay that sets a PlayerPrefs flag. Exit quits the application.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using TMPro;

public class BuildLocker : MonoBehaviour {

    public CanvasGroup group;
    public string url;

    private string buildLockCheckFilename = String.Empty;
    private bool enableBuildLockCheck;
    private bool requireInternet;
    private bool enableBuildKillCheck;
    private int buildKillDate;

    public void Awake()
    {
        enableBuildLockCheck = DebugManager.Instance.enableBuildLockCheck;
        requireInternet = DebugManager.Instance.requireInternet;
        buildLockCheckFilename = DebugManager.Instance.buildLockCheckFilename;
        enableBuildKillCheck = DebugManager.Instance.enableBuildKillCheck;
        buildKillDate = DebugManager.Instance.buildKillDate;

        if (enableBuildLockCheck)
        {
            // Without the lock check, Check never runs and nothing is compared or deleted.
            StartCoroutine(Check());
        }
    }

    IEnumerator Check()
    {

        if (enableBuildKillCheck)
        {
            int date = 0;
            // The date is written as day, month and year digits; with the slashes removed they
            // parse as one integer in ddMMyyyy order. The comparison below is a plain integer
            // comparison of those digits.
            string currentDay = DateTime.Now.ToString("dd/MM/yyyy");
            currentDay = currentDay.Replace("/", String.Empty);
            Debug.Log(currentDay);
            // A failed parse leaves date at 0, so no non-negative kill value can be below it.
            Int32.TryParse(currentDay, out date);

            if(buildKillDate < date)
            {
                // Files are deleted before the overlay appears.
                KillGame();
                Lock();
            }
        }
        // All the work runs before this yield, so the coroutine ends after one frame.
        yield return null;
    }

    private void Lock()
    {
        // Full alpha with raycasts and interaction on makes the overlay visible and lets it catch
        // input.
        group.alpha = 1;
        group.blocksRaycasts = true;
        group.interactable = true;

        // Stores the "buildlock" key in PlayerPrefs, so it persists beyond this session.
        PlayerPrefs.SetString("buildlock", "true");
    }

    private void KillGame()
    {
        Debug.Log("kill game");
        // Returns in the editor, so the project's own folders are kept while working there.
        if(Application.isEditor)
        {
            return;
        }

        string DLCPath = System.IO.Path.Combine(Application.streamingAssetsPath, "DLC");
        string MainPath = System.IO.Path.Combine(Application.streamingAssetsPath, "Main");
        string MusicPath = System.IO.Path.Combine(Application.streamingAssetsPath, "Music");
        // Only the Intro, Outro and Tutorials folders under Video are targeted; anything else in
        // Video stays.
        string IntroVideoPath = System.IO.Path.Combine(System.IO.Path.Combine(Application.streamingAssetsPath, "Video"), "Intro");
        string OutroVideoPath = System.IO.Path.Combine(System.IO.Path.Combine(Application.streamingAssetsPath, "Video"), "Outro");
        string TutorialVideoPath = System.IO.Path.Combine(System.IO.Path.Combine(Application.streamingAssetsPath, "Video"), "Tutorials");

        // Each folder is deleted recursively only if it exists, so missing folders are skipped.
        if (Directory.Exists(DLCPath))
        {
            Directory.Delete(DLCPath, true);
            Debug.Log("delete dlc");
        }
        if (Directory.Exists(MainPath))
        {
            Directory.Delete(MainPath, true);
            Debug.Log("delete main");
        }
        if (Directory.Exists(MusicPath))
        {
            Directory.Delete(MusicPath, true);
            Debug.Log("delete music");
        }
        if (Directory.Exists(IntroVideoPath))
        {
            Directory.Delete(IntroVideoPath, true);
            Debug.Log("delete video1");
        }
        if (Directory.Exists(OutroVideoPath))
        {
            Directory.Delete(OutroVideoPath, true);
            Debug.Log("delete video2");
        }
        if (Directory.Exists(TutorialVideoPath))
        {
            Directory.Delete(TutorialVideoPath, true);
            Debug.Log("delete video3");
        }

    }

    public void Exit()
    {
        Application.Quit();
    }
}
