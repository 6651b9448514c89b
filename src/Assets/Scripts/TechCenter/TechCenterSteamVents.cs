/*
 * Animates the tech center while TechManager2 reports research: four vents slide out, and every
 * three seconds there is an even chance that one of the four steam emitters, picked at random,
 * fires. LateUpdate compares isResearching with isPlaying so Play and Stop run once per change.
 * Play records each vent's local position before moving it, and Stop tweens the vents back to
 * those positions. S1 to S4 each start one emitter when called from outside.
 */
using UnityEngine;
using DG.Tweening;

public class TechCenterSteamVents : MonoBehaviour
{
    public Animation anim;
    bool isPlaying;

    public GameObject vent1;
    public GameObject vent2;
    public GameObject vent3;
    public GameObject vent4;

    public ParticleSystem s1;
    public ParticleSystem s2;
    public ParticleSystem s3;
    public ParticleSystem s4;

    float lastTime;
    /// <summary>
    /// Seconds between steam rolls.
    /// </summary>
    float steamTime = 3f;

    Vector3 vent1OriginalPos;
    Vector3 vent2OriginalPos;
    Vector3 vent3OriginalPos;
    Vector3 vent4OriginalPos;

    public void S1()
    {
        s1.enableEmission = true;
        s1.Play();
    }

    public void S2()
    {
        s2.enableEmission = true;
        s2.Play();
    }

    public void S3()
    {
        s3.enableEmission = true;
        s3.Play();
    }

    public void S4()
    {
        s4.enableEmission = true;
        s4.Play();
    }

    private void LateUpdate()
    {
        if (TechManager2.instance.isResearching == true && isPlaying == false)
        {
            isPlaying = true;
            Play();
        }

        else if (TechManager2.instance.isResearching == false && isPlaying == true)
        {
            isPlaying = false;
            Stop();
        }

        // lastTime starts at 0, so when research begins at Time.time 10 the first roll happens at
        // once, and after that at most every 3 seconds.
        if (isPlaying == true && Time.time > lastTime + steamTime)
        {
            lastTime = Time.time;
            PlaySteam();
        }
    }

    void PlaySteam()
    {
        float _chance = Random.Range(0f, 1f);

        // Random.Range(0f, 1f) gives about an even chance of steam; the integer Range below
        // excludes its maximum, giving 0 to 3.
        if (_chance > 0.5f)
        {
            int rnd = Random.Range(0, 4);

            switch (rnd)
            {
                case 0:
                    s1.enableEmission = true;
                    s1.Play();
                    break;
                case 1:
                    s2.enableEmission = true;
                    s2.Play();
                    break;
                case 2:
                    s3.enableEmission = true;
                    s3.Play();
                    break;
                case 3:
                    s4.enableEmission = true;
                    s4.Play();
                    break;
            }
        }
    }

    void Play()
    {
        vent1OriginalPos = vent1.transform.localPosition;
        // Each vent slides half a unit along its own right direction over 0.4 seconds.
        Vector3 newPos1 = vent1.transform.localPosition + (vent1.transform.right * 0.5f);
        vent1.transform.DOLocalMove(newPos1, 0.4f);

        vent2OriginalPos = vent2.transform.localPosition;
        Vector3 newPos2 = vent2.transform.localPosition + (vent2.transform.right * 0.5f);
        vent2.transform.DOLocalMove(newPos2, 0.4f);

        vent3OriginalPos = vent3.transform.localPosition;
        Vector3 newPos3 = vent3.transform.localPosition + (vent3.transform.right * 0.5f);
        vent3.transform.DOLocalMove(newPos3, 0.4f);

        vent4OriginalPos = vent4.transform.localPosition;
        Vector3 newPos4 = vent4.transform.localPosition + (vent4.transform.right * 0.5f);
        vent4.transform.DOLocalMove(newPos4, 0.4f);
    }

    /// <summary>
    /// Returning takes 2 seconds, slower than opening.
    /// </summary>
    void Stop()
    {
        vent1.transform.DOLocalMove(vent1OriginalPos, 2f);
        vent2.transform.DOLocalMove(vent2OriginalPos, 2f);
        vent3.transform.DOLocalMove(vent3OriginalPos, 2f);
        vent4.transform.DOLocalMove(vent4OriginalPos, 2f);
    }
}
