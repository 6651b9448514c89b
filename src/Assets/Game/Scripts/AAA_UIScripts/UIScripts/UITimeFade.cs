using UnityEngine;
using System.ComponentModel.Design;
using Calnolio;
using DG.Tweening;

using PathologicalGames;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;


public class UITimeFade : MonoBehaviour
{
    // variables
    public Text timer;      // input to fade out
    

    public float alpha = 0.5f;
    public float duration = 1.0f;
    
    public Ease easetypes;


    public void StartFade()
    {
        // Loops -1 with Yoyo pulses between the current alpha and alpha forever. It only stops
        // through the "TimeFade" id.
        timer.DOFade(alpha, duration).SetLoops(-1, LoopType.Yoyo).SetId("TimeFade").SetEase(easetypes);
    }


    public void StopFade()
    {

        // make sure your Tween got an TweenID otherwise
        // it'll stop ALL Tweens out there.
        DOTween.Pause("TimeFade");
        // Pausing leaves the text at a mid-fade alpha, so a fixed opaque colour is applied
        // afterwards.
        timer.color = new Color(0.627451f, 1f, 0.92156863f, 1f);
    }
}
