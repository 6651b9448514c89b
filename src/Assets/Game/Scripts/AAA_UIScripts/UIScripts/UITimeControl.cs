/*
 * Routes the time-control buttons to UIManager's pause, play, slow-motion and two fast-forward
 * speeds, starting with the play button toggled on. While enabled it listens for
 * LanderLandedEvent; on each one, a positive _SlowmoDeactive value in the global GAME record locks
 * the slow-motion button, and while it stays locked Slow does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.ComponentModel.Design;
using Calnolio;
using DG.Tweening;

using PathologicalGames;
using UnityEngine.EventSystems;

using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class UITimeControl : MonoBehaviour {

    public UIButton btnPlay;
    public UIButton btnSlowmo;
    public UIButton btnPause;
    public UIButton btnForward;
    public UIButton btnForward2;


    private void OnEnable()
    {
        EventManager.instance.AddListener<LanderLandedEvent>(CheckSlowmoLock);
    }

    /// <summary>
    /// Pairs with OnEnable so a disabled or destroyed control is not called by later landings.
    /// </summary>
    private void OnDisable()
    {
        EventManager.instance.RemoveListener<LanderLandedEvent>(CheckSlowmoLock);
    }

    private void Start()
    {
        btnPlay.SetToggle(true);
    }

    // performs callback button interactions
    public void Slow()
    {
        if (btnSlowmo.buttonState != UIButton.ButtonStates.Locked)
        {
            UIManager.Instance.SlowGame();
        }
    }

    public void Play()
    {
        UIManager.Instance.ResumeGame();
    }


    public void Pause()
    {
        UIManager.Instance.PauseGame();
    }

    public void Forward()
    {
        UIManager.Instance.FastForwardGame();
    }

    public void Forward2()
    {
        UIManager.Instance.FastForwardGame2();
    }

    private void CheckSlowmoLock(LanderLandedEvent _event)
    {
        float locked = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "GAME", "_SlowmoDeactive");
        if (locked > 0f)
        {
            btnSlowmo.SetLocked();
        }
    }
}
