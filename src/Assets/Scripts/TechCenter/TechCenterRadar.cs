/*
 * Spins the radar while TechManager2 reports research and stops it otherwise; isPlaying makes each
 * change start or kill the tween once rather than every frame.
 */
using DG.Tweening;
using UnityEngine;

public class TechCenterRadar : MonoBehaviour
{
    public GameObject radar;
    bool isPlaying;

    void LateUpdate()
    {
        if (TechManager2.instance.isResearching == true && isPlaying == false)
        {
            isPlaying = true;
            radar.transform.DORotate(new Vector3(0, 360, 0), 6, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);            
        }

        else if (TechManager2.instance.isResearching == false && isPlaying == true)
        {
            isPlaying = false;
            // Completes the tween before removing it.
            DOTween.Kill(radar.transform, true);
        }
    }
}
