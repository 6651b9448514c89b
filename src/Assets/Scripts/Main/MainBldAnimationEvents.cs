/*
 * Holds parameterless hooks for the main building's landing. They play the landing sound at the
 * level's landing point and start or stop two ground dust systems. Finish runs Building.Setup
 * before enabling the path obstacle. Stopping the dust also projects a landing decal under the
 * building, which then fades in.
 */
using Apex.WorldGeometry;
using ch.sycoforge.Decal;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;

public class MainBldAnimationEvents : MonoBehaviour {

    public Building building;
    public DynamicObstacle dynamicObstacle;
    public ParticleSystem groundDust;
    public ParticleSystem groundDust2;
    public GameObject landingDecal;
    public LayerMask decalLayer;

    public void PlayLandingAudio()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("LanderLanding", LevelManager.Instance.landingPoint.transform);
    }

    public void Finish()
    {
        building.Setup();
        dynamicObstacle.enabled = true;
    }

    public void StartGroundParticles()
    {
        var _em1 = groundDust.emission;
        var _em2 = groundDust2.emission;

        _em1.enabled = true;
        _em2.enabled = true;
    }

    public void StopGroundParticles()
    {
        var _em1 = groundDust.emission;
        var _em2 = groundDust2.emission;

        _em1.enabled = false;
        _em2.enabled = false;

        Vector3 _origin = transform.position;
        Vector3 _origin2 = new Vector3(_origin.x, transform.position.y + 10, transform.position.z);

        RaycastHit _hit;
        // The ray starts 10 units above the object, reaches 200 units down and tests only
        // decalLayer, so with no hit no decal appears.
        if (Physics.Raycast(_origin2, -Vector3.up, out _hit, 200, decalLayer))
        {
            EasyDecal _easyDecal = EasyDecal.ProjectAt(landingDecal, _hit.collider.gameObject, _hit.point, Quaternion.identity);
            if (_easyDecal)
            {
                // The decal starts fully transparent and DOTween raises its alpha to 1 over 2 s.
                _easyDecal.DecalMaterial.color = new Color(1, 1, 1, 0);
                _easyDecal.DecalMaterial.DOFade(1.0f, 2);
            }
        }
    }
}
