/*
 * Animates a frame of rails and eight pieces open and closed, with one DOTween sequence per
 * action, started from two on-screen buttons. Build stretches both rails, then after delay slides
 * the bottom and top pieces outward, then lifts the top pieces. Close runs these steps in reverse
 * order back to unit values: the tops drop, all pieces slide in, and the rails shrink.
 */
using DG.Tweening;
using UnityEngine;

public class Cubesystem : MonoBehaviour
{
    public GameObject rail01;
    public GameObject rail02;
    public GameObject bottom01;
    public GameObject bottom02;
    public GameObject bottom03;
    public GameObject bottom04;
    public GameObject top01;
    public GameObject top02;
    public GameObject top03;
    public GameObject top04;
    public int scale;
    public float speedRail;
    public float delay;
    public float speed;

    /// <summary>
    /// Each click builds a new sequence that starts from the pieces' current positions and scales.
    /// </summary>
    public void OnGUI()
    {
        if (GUILayout.Button("Test"))
            Build();

        if (GUILayout.Button("Close"))
            Close();
    }

    void Build()
    {
        var tweenSequence = DOTween.Sequence();

        tweenSequence.Append(rail01.transform.DOScaleX(scale, speedRail));
        // Inserting at time 0 runs the second rail together with the first instead of after it.
        tweenSequence.Insert(0, rail02.transform.DOScaleZ(scale, speedRail));

        // Opposite pieces go to -scale and +scale on the same axis; with scale 3 the bottoms end
        // at x=-3, z=3, x=3 and z=-3.
        tweenSequence.Insert(delay, bottom01.transform.DOLocalMoveX(-scale, speed));
        tweenSequence.Insert(delay, bottom02.transform.DOLocalMoveZ(scale, speed));
        tweenSequence.Insert(delay, bottom03.transform.DOLocalMoveX(scale, speed));
        tweenSequence.Insert(delay, bottom04.transform.DOLocalMoveZ(-scale, speed));

        tweenSequence.Insert(delay, top01.transform.DOLocalMoveX(-scale, speed));
        tweenSequence.Insert(delay, top02.transform.DOLocalMoveZ(scale, speed));
        tweenSequence.Insert(delay, top03.transform.DOLocalMoveX(scale, speed));
        tweenSequence.Insert(delay, top04.transform.DOLocalMoveZ(-scale, speed));

        // Starting at delay+speed begins the lift as the outward slide ends; with delay 0.5 and
        // speed 1 the slide runs 0.5–1.5 s and the lift 1.5–2.5 s.
        tweenSequence.Insert(delay + speed, top01.transform.DOLocalMoveY(scale, speed));
        tweenSequence.Insert(delay + speed, top02.transform.DOLocalMoveY(scale, speed));
        tweenSequence.Insert(delay + speed, top03.transform.DOLocalMoveY(scale, speed));
        tweenSequence.Insert(delay + speed, top04.transform.DOLocalMoveY(scale, speed));

        tweenSequence.Play();
    }

    void Close()
    {
        var tweenSequence = DOTween.Sequence();

        // Close targets 1 or -1 where Build used scale, so the pieces return to one unit from the
        // centre.
        tweenSequence.Insert(0, top01.transform.DOLocalMoveY(1, speed));
        tweenSequence.Insert(0, top02.transform.DOLocalMoveY(1, speed));
        tweenSequence.Insert(0, top03.transform.DOLocalMoveY(1, speed));
        tweenSequence.Insert(0, top04.transform.DOLocalMoveY(1, speed));

        // The slide inward starts at speed, once the tops have finished dropping.
        tweenSequence.Insert(speed, bottom01.transform.DOLocalMoveX(-1, speed));
        tweenSequence.Insert(speed, bottom02.transform.DOLocalMoveZ(1, speed));
        tweenSequence.Insert(speed, bottom03.transform.DOLocalMoveX(1, speed));
        tweenSequence.Insert(speed, bottom04.transform.DOLocalMoveZ(-1, speed));

        tweenSequence.Insert(speed, top01.transform.DOLocalMoveX(-1, speed));
        tweenSequence.Insert(speed, top02.transform.DOLocalMoveZ(1, speed));
        tweenSequence.Insert(speed, top03.transform.DOLocalMoveX(1, speed));
        tweenSequence.Insert(speed, top04.transform.DOLocalMoveZ(-1, speed));

        // The rails shrink from delay+speed, which is delay after the pieces start sliding in.
        tweenSequence.Insert(delay + speed, rail01.transform.DOScaleX(1, speedRail));
        tweenSequence.Insert(delay + speed, rail02.transform.DOScaleZ(1, speedRail));

        tweenSequence.Play();
    }
}
