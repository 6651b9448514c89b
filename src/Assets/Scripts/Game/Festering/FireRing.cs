/*
 * Runs a particle fire ring around a building that burns while targets on chosen layers stand
 * inside its trigger. Trigger enter and exit keep a dictionary of targets keyed by game object
 * instance ID. A Countdown coroutine keeps emission on until that dictionary empties, pruning dead
 * targets each frame, and then for one more second. Enable and disable events for the matching
 * building gate this: disabling stops the coroutine and emission, and enabling starts it again.
 * isFireEnabled marks a running Countdown so triggers and enables do not start a second one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireRing : MonoBehaviour
{
    public string dbSystem;
    public string key;
    public ParticleSystem firering;
    public LayerMask targetLayer;
    public Building building;

    /// <summary>
    /// True from the start of Countdown until it ends or the ring is disabled, and so guards
    /// against starting a second Countdown.
    /// </summary>
    private bool isFireEnabled;
    /// <summary>
    /// Set by the disable event; while true, entering targets are still recorded but do not light
    /// the fire.
    /// </summary>
    private bool isDisabled;
    private float strength;
    private float fireRate;

    private Coroutine coroutine;
    /// <summary>
    /// Targets inside the trigger, keyed by the GetInstanceID of their game object, so each object
    /// is held once however many of its colliders enter.
    /// </summary>
    private Dictionary<int, Collider> targets = new Dictionary<int, Collider>();

    // Subscribe to events
    private void OnEnable()
    {
        EventManager.instance.AddListener<EnableBuildingEvent>(EnableFireRing);
        EventManager.instance.AddListener<DisableBuildingEvent>(DisableFireRing);
    }

    // Unsubscribe from events
    private void OnDisable()
    {
        EventManager.instance.RemoveListener<EnableBuildingEvent>(EnableFireRing);
        EventManager.instance.RemoveListener<DisableBuildingEvent>(DisableFireRing);
    }

    // Start is called before the first frame update
    void Start()
    {
        strength = DBSystemManager.Instance.ReturnFloatValue(dbSystem, key, "_FireStrength");
        fireRate = DBSystemManager.Instance.ReturnFloatValue(dbSystem, key, "_FireRate");
    }

    // Enable/disable fire ring
    private void EnableFireRing(EnableBuildingEvent _event)
    {
        // Events are broadcast for every building, so only the one matching this ring's building
        // is handled.
        if (_event.id == building.instanceIDINT)
        {
            if(!building.isEnabled) // Disable on buildings which arent' enabled
            {
                return;
            }

            Debug.Log("enable fire ring");
            isDisabled = false;

            // Countdown is started even with no targets inside; it then keeps the fire on for
            // about one second and stops.
            if (!isFireEnabled)
            {
                firering.enableEmission = true;
                firering.Play();
                coroutine = StartCoroutine(Countdown());
            }
        }
    }

    private void DisableFireRing(DisableBuildingEvent _event)
    {
        if (_event.id == building.instanceIDINT)
        {
            isDisabled = true;
            firering.enableEmission = false;
            
            if(coroutine != null)
            {
                StopCoroutine(coroutine);
            }

            // Reset here because the stopped Countdown never reaches its own reset, and a stale
            // true would block every later start.
            isFireEnabled = false;
        }
    }

    // Add new targets into list
    private void OnTriggerEnter(Collider _col)
    {
        // Bit test of the collider's layer against the mask: for layer 8, 1 << 8 is 256, and the
        // AND is nonzero only if the mask includes layer 8.
        if ((targetLayer.value & 1 << _col.gameObject.layer) != 0)
        {
            if (!building.isEnabled) // Don't add new targets for disabled buildings
            {
                return;
            }

            int _key = _col.gameObject.GetInstanceID();
            // The lookup keeps Dictionary.Add, which throws on a key already present, from running
            // when another collider of the same object enters.
            targets.TryGetValue(_key, out Collider _testTarget);

            if(_testTarget == null)
            {
                targets.Add(_key, _col);
            } 

            // The target stays recorded while disabled, so it still counts once the ring is
            // enabled again.
            if (isDisabled)
            {
                return;
            }

            if (!isFireEnabled)
            {
                firering.enableEmission = true;
                firering.Play();
                coroutine = StartCoroutine(Countdown());
            }
        }    
    }

    // Remove targets from list
    private void OnTriggerExit(Collider _col)
    {
        int _key = _col.gameObject.GetInstanceID();
        targets.Remove(_key);
    }

    // Remove targets that died while inside the trigger: destroyed, or killed and returned to the pool
    private void RemoveDestroyedTargets()
    {
        List<int> _destroyed = new List<int>();
        // Keys are collected first because removing from a Dictionary while enumerating it throws.
        foreach (KeyValuePair<int, Collider> _pair in targets)
        {
            // Null here uses Unity's equality, which treats destroyed objects as null; disabled
            // colliders and inactive objects count as dead too.
            if (_pair.Value == null || !_pair.Value.enabled || !_pair.Value.gameObject.activeInHierarchy)
            {
                _destroyed.Add(_pair.Key);
            }
        }

        foreach (int _destroyedKey in _destroyed)
        {
            targets.Remove(_destroyedKey);
        }
    }

    private IEnumerator Countdown()
    {
        isFireEnabled = true;
        // Checked once per frame after yielding, so the fire stays on while at least one live
        // target remains.
        while (targets.Count > 0)
        {
            yield return null;
            RemoveDestroyedTargets();
        }

        float _startTime = Time.time;
        while (Time.time < _startTime + 1f)
        {
            yield return null;
        }


        isFireEnabled = false;
        // Only emission stops, so particles already emitted play out.
        firering.enableEmission = false;
    }
}
