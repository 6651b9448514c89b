/*
 * Test harness. An OnGUI "Xplode" button restarts an effect that dissolves this object's material
 * from 0 to 1 while scaling sphere from zero to endScale, both over time seconds with one ease.
 */
using DG.Tweening;
using UnityEngine;

public class SphereBomb : MonoBehaviour
{
    public Material material;
    public float time;
    public float endScale;
    public GameObject sphere;
    public Ease easeType;


    void OnGUI()
    {
        if (GUILayout.Button("Xplode"))
        {
            Explode();
        }
    }

    private void Explode()
    {
        // Kills the previous run, found by this object's instance ID, so repeated presses restart
        // rather than overlap. The new sequence gets the same ID.
        DOTween.Kill(GetInstanceID(), false);

        sphere.transform.localScale = Vector3.zero;
        // Renderer.material gives a per-object copy, so the dissolve does not touch the shared
        // asset.
        material = GetComponent<Renderer>().material;
        material.SetFloat("_Dissolve", 0);

        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(material.DOFloat(1, "_Dissolve", time));
        mySequence.Insert(0f, sphere.transform.DOScale(endScale, time));

        // The ease applies to the whole sequence, so both tweens follow it together.
        mySequence.SetEase(easeType);
        mySequence.SetId(GetInstanceID());
        mySequence.Play();
    }
    void Update()
    {

    }
}
