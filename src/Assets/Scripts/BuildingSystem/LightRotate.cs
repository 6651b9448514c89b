/*
 * Spins this object forever about its local Y axis, one full turn every 8 seconds at constant
 * speed.
 */
using UnityEngine;
using DG.Tweening;

public class LightRotate : MonoBehaviour
{
    public void Start()
    {
        transform.DOLocalRotate(new Vector3(0, 360, 0), 8f, RotateMode.FastBeyond360)
                    .SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
    }
}
