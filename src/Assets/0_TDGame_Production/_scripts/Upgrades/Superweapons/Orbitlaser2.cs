/*
 * Cursor-driven placement mode for the orbital laser superweapon. After a short start delay, each
 * left-mouse release spawns the laser prefab at this object's position while SuperweaponManager
 * still has charges, and uses up one charge. A right click that barely moves the mouse cancels.
 * Every LateUpdate keeps a pooled counter label beside the cursor that shows the remaining
 * charges. Deactivate raises the abort event, resets research and locks the weapon once charges
 * run out, re-enables the camera raycaster and destroys this object. OnDestroy then clears the
 * build manager's superweapon flag.
 */
using DarkTonic.MasterAudio;
using ModMapConfig;
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Orbitlaser2 : MonoBehaviour
{
    public Building building;

    public LayerMask pointerLayerMask = new LayerMask();
    public GameObject orbitlaserPrefab;
    public GameObject destructionDecal;

    public GameObject indicator;
    public LayerMask layerMask;
    public GameObject decal;

    public GameObject unitCountGO;
    public Sprite unitCountBGDeactiveSprite;
    public Sprite unitCountBGActiveSprite;

    private Image unitCountBG;
    private Text unitCountText;

    private int bldTime;
    private float maxRange;
    private float strength;
    private float shieldAttack;
    private bool isEnabled;
    private int orbitlaserCount;
    private Vector2 lastMousePos;
    private bool isActivated = false;

    private IEnumerator Start()
    {
        //Get Orbitlaser Data
        bldTime = (int)building.GetOriginalFloat("_BuildTime");
        maxRange = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "ORBITLASER", "_MaxRange");

        // Until isEnabled turns true, left-button releases are ignored.
        yield return new WaitForSeconds(0.1f); //100ms-Workaround um den MouseUp-Event vom BuildingButton zu ignorieren
        isEnabled = true;
    }

    private void LateUpdate()
    {
        if (Input.GetMouseButtonUp(0))
        {
            if (!isEnabled) return;
            // With no charges left, a left release cancels with a delayed destroy instead of
            // firing.
            if (SuperweaponManager.Instance.orbitlaserCount > 0)
            {
                ActivateWeapon();
            }
            else
            {
                Deactivate(false);
            }
        }

        if (Input.GetMouseButtonDown(1))
        {
            lastMousePos = Input.mousePosition;
        }
        if (Input.GetMouseButtonUp(1))
        {
            // Screen-pixel distance between right press and release. Under 2 counts as a click
            // rather than a drag.
            float length = (lastMousePos - (Vector2)Input.mousePosition).magnitude;
            if (length < 2 && !isActivated)
            {
                Deactivate(true);
            }
        }

        // The first frame spawns the label from the UI pool under the object named
        // "unitHealthbars", and later frames reuse it. Both branches refresh the text, sprite and
        // tint every frame.
        if (!unitCountGO)
        {
            Transform prefab = PoolManager.Pools["UI"].prefabs["unitCountUI"];
            Transform uiCountClone = PoolManager.Pools["UI"].Spawn(prefab);
            uiCountClone.transform.SetParent(GameObject.Find("unitHealthbars").transform, false);
            unitCountGO = uiCountClone.gameObject;
            unitCountText = uiCountClone.gameObject.GetComponentInChildren<Text>();
            unitCountBG = uiCountClone.gameObject.GetComponent<Image>();
            unitCountGO.SetActive(true);
            unitCountText.text = SuperweaponManager.Instance.orbitlaserCount.ToString();
            unitCountBG.sprite = unitCountBGActiveSprite;
            unitCountText.color = new Color(160f / 255f, 1f, 235f / 255f);
        }
        else
        {
            unitCountGO.SetActive(true);
            unitCountText.text = SuperweaponManager.Instance.orbitlaserCount.ToString();
            unitCountBG.sprite = unitCountBGActiveSprite;
            unitCountText.color = new Color(160f / 255f, 1f, 235f / 255f);
        }

        // Keeps the label 30 pixels above the cursor.
        unitCountGO.transform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y + 30);
    }

    /// <summary>
    /// _instant chooses between an immediate destroy and a 0.5 s delayed one.
    /// </summary>
    private void Deactivate(bool _instant)
    {
        EventManager.instance.Raise(new AbortSpecialWeaponEvent("ORBITLASER"));

        //Reset Research Button
        if (SuperweaponManager.Instance.orbitlaserCount <= 0)
        {
            SuperweaponManager.Instance.ResetResearchState(building.dataID[0]);
            EventManager.instance.Raise(new LockSpecialWeaponsEvent(building.dataID[0]));
            EventManager.instance.Raise(new OnSuperweaponUsed("ORBITLASER"));
        }

        //Activate Raycaster for Pointer
        UIManager.Instance.mainCameraRaycaster.enabled = true;

        if (unitCountGO)
        {
            Destroy(unitCountGO);
        }

        // Disabling stops LateUpdate from running again before the destroy takes effect.
        enabled = false;

        if (!_instant)
        {
            Destroy(gameObject, 0.5f);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void ActivateWeapon()
    {
        GameObject go = Instantiate(orbitlaserPrefab, transform.position, Quaternion.identity);
        // If this decrement reaches zero, Deactivate destroys this object. Unity defers Destroy to
        // the end of the frame, so the update event below is still raised.
        SuperweaponManager.Instance.orbitlaserCount--;
        if (SuperweaponManager.Instance.orbitlaserCount <= 0)
        {
            Deactivate(true);
        }

        EventManager.instance.Raise(new UpdateOrbitlaserEvent());
    }

    private void Explode()
    {
        Destroy(gameObject, 0.5f);
    }

    private void OnDestroy()
    {
        BuildManager.Instance.superweaponActive = false;
    }
}
