/*
 * Lets the user paint a fog-of-war mask over the terrain with the mouse, set the brush radius and
 * weight, and pick a fog color, and puts the mask back after a project load or a focus change.
 * Update raycasts from the cursor into rayHitPoint at a fixed interval and moves the brush
 * projector there. While the left button is held and the pointer is not over UI, Paint writes
 * alpha into the fog using the current radius and weight. The fog-of-war area is set to a square
 * centered at the origin whose side is the terrain's x size plus 20. SetVisibility, LoadFogData
 * and ReloadFog share tmpFog as a copy of the texture data, which they assign back after
 * ResetFogOfWar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VolumetricFogAndMist;

using UnityEngine.UI;
using UnityEngine.UI.Extensions.ColorPicker;
using UnityEngine.EventSystems;
   
namespace Marsform
{

public class MarsformFogEditor : MonoBehaviour
{
    private bool isEnabled;
    /// <summary>
    /// The setter also shows or hides the brush projector and reapplies brushTexture to its
    /// "_ShadowTex" property, so brushProjector and brushTexture must be assigned before this is
    /// set.
    /// </summary>
    public bool IsEnabled
    {
        get
        {
            return isEnabled;
        }
        set
        {
            isEnabled = value;
            brushProjector.gameObject.SetActive(value);
            brushProjector.material.SetTexture("_ShadowTex", brushTexture);
        }
    }

    public LayerMask terrainLayerMask;
    public VolumetricFog fog;
    public Projector brushProjector;
    public Texture2D brushTexture;
    [Header("UI")] 
    public ColorPickerControl colorPicker;
    public Image colorField;
    public Text txtRadius;
    public Text txtFogWeight;
    public GameObject mouseHeadUp;
    public Text mouseHeadUpTxt;
    public Slider radiusSlider;
    public Slider weightSlider;

    //fog weight 調整粒度0.1
    public float weightStep = 0.1f;
    public int radiusStep = 1;
    /// <summary>
    /// Passed as the radius to SetFogOfWarAlpha; the projector's orthographicSize gets half of it.
    /// The N key plus the scroll wheel keeps it within 1 to 100.
    /// </summary>
    public float radius = 0f;
    public float weight;
    /// <summary>
    /// Value that the M key plus the scroll wheel changes; it reaches weight only through
    /// SetFogWeight.
    /// </summary>
    private float tmpWeight;

    /// <summary>
    /// Seconds between periodic raycasts, so holding the button paints at most about ten times a
    /// second at the default of 0.1.
    /// </summary>
    public float rayTimeInterval = 0.1f;
    private float rayTimer;
    private Vector3 rayHitPoint;

    /// <summary>
    /// Copy of the fog texture data, written back after ResetFogOfWar when the fog is re-enabled,
    /// loaded or reloaded.
    /// </summary>
    private Color32[] tmpFog;
    /// <summary>
    /// Assigned only by LoadFogData; ReloadFog checks only that it is non-null.
    /// </summary>
    private Color32[] fogData;
    private Vector3 fogSize;
    private Color fogColor;

    public void Start()
    {
        // The listener ignores its argument and reads CurrentColor, so the fog and the color
        // swatch always match the picker.
        colorPicker.onValueChanged.AddListener(color =>
        {
            fog.color = colorPicker.CurrentColor;
            colorField.color = colorPicker.CurrentColor;
        });

        fog.color = colorPicker.CurrentColor;
        colorField.color = colorPicker.CurrentColor;

        // The fog stays off until SetFirstTimeFog or LoadFogData turns it on.
        fog.enabled = false;
    }

    public bool firstTime = false;
    /// <summary>
    /// Enables fog of war, resets it to white, and replaces the texture with 64x64 transparent
    /// pixels. Only _size.x is used, for both axes: a size of 100 gives a 120 by 120 area.
    /// </summary>
    public void SetFirstTimeFog(Vector3 _size)
    {
        fog.enabled = true;

        fog.fogOfWarEnabled = true;
        fog.fogOfWarCenter = Vector3.zero;
        fog.color = Color.white;
        fog.ResetFogOfWar();
        
        fog.fogOfWarSize = new Vector3(_size.x + 20, 0, _size.x + 20);
        
        //initial state
        Color32[] _fogColor = new Color32[64 * 64];
        for (int i = 0; i < _fogColor.Length; i++)
        {
            _fogColor[i] = new Color32(0, 0, 0, 0);
        }
        fog.fogOfWarTextureData = _fogColor;
    }
    
    /// <summary>
    /// Sets fog alpha to 0 at the origin over radius _size.x, waits 0.05 seconds, then does the
    /// same again.
    /// </summary>
    private IEnumerator SetFirstTimeFogIE(Vector3 _size)
    {
        fog.SetFogOfWarAlpha(new Vector3(0, 0, 0), _size.x, 0);
        yield return new WaitForSeconds(0.05f);
        fog.SetFogOfWarAlpha(new Vector3(0, 0, 0), _size.x, 0);
    }

    private void Update()
    {
        if (!isEnabled)
        {
            return;
        }
        
        rayTimer += Time.deltaTime;

        // A click raycasts at once, so the hit point and projector update without waiting for the
        // interval.
        if (Input.GetMouseButtonDown(0))
        {
            RaycastToTerrain();
        }

        if (Input.GetKey(KeyCode.N))
        {
            mouseHeadUp.SetActive(true);
            // The heads-up text shows the radius from before this frame's scroll change.
            mouseHeadUpTxt.text = radius.ToString();
            
            if (Input.GetAxis("Mouse ScrollWheel") < 0)
            {
                radius -= radiusStep;
            }
            if (Input.GetAxis("Mouse ScrollWheel") > 0)
            {
                radius += radiusStep;
            }

            // Clamps, then truncates to an int. For example, one scroll up at 100 gives 101, which
            // clamps back to 100.
            radius = (int)Mathf.Clamp(radius, 1, 100);
            radiusSlider.SetValue(radius);
        }
        
        if (Input.GetKey(KeyCode.M))
        {
            mouseHeadUp.SetActive(true);
            mouseHeadUpTxt.text = tmpWeight.ToString("F1");
            
            if (Input.GetAxis("Mouse ScrollWheel") < 0)
            {
                tmpWeight -= weightStep;
            }
            if (Input.GetAxis("Mouse ScrollWheel") > 0)
            {
                tmpWeight += weightStep;
            }

            // Weight stays between 0 and 1 in 0.1 steps. It goes through SetFogWeight so the
            // weight label updates as well.
            tmpWeight = Mathf.Clamp(tmpWeight, 0, 1);
            weightSlider.SetValue(tmpWeight);

            SetFogWeight(tmpWeight);
        }
        
        // Hides the heads-up text when either adjust key is released.
        if (Input.GetKeyUp(KeyCode.N) || Input.GetKeyUp(KeyCode.M))
        {
            mouseHeadUp.SetActive(false);
        }

        if (rayTimer >= rayTimeInterval)
        {
            rayTimer = 0;
            RaycastToTerrain();

            // Vector3.zero in rayHitPoint is the miss marker set by RaycastToTerrain. A non-zero
            // GUIUtility.hotControl means an IMGUI control owns the mouse, so no paint happens.
            if (Input.GetMouseButton(0) && rayHitPoint != Vector3.zero && GUIUtility.hotControl == 0)
            {
                //過濾 UI事件
                if (EventSystem.current.IsPointerOverGameObject())
                {
                    return;
                }
                
                Paint(rayHitPoint);
            }
        }
    }

    /// <summary>
    /// Clears rayHitPoint first so that a miss leaves it at zero. On a hit, the projector is placed
    /// 30 units above the point.
    /// </summary>
    void RaycastToTerrain()
    {
        rayHitPoint = Vector3.zero;
        Ray cursorRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(cursorRay, out hit, Mathf.Infinity, terrainLayerMask))
        {
            rayHitPoint = hit.point;
            Debug.DrawLine(Camera.main.transform.position, hit.point, Color.red, rayTimeInterval);

            brushProjector.gameObject.SetActive(true);
            brushProjector.gameObject.transform.position = new Vector3(rayHitPoint.x, rayHitPoint.y + 30,
                rayHitPoint.z);
            brushProjector.orthographicSize = radius / 2;
        }
        else
        {
            brushProjector.gameObject.SetActive(false);
        }
    }

    public void Paint(Vector3 point)
    {
        // The weight is used as the alpha value written into the fog-of-war texture around the
        // point.
        fog.SetFogOfWarAlpha(point, radius, weight);
    }

    public void ResetFog()
    {
        // Subtracts the 20 that SetFirstTimeFog adds back, so the area keeps its size (120 becomes
        // 100, then 120 again). The color is reset to white.
        SetFirstTimeFog(new Vector3(fog.fogOfWarSize.x - 20, 0, fog.fogOfWarSize.z - 20));
    }

    /// <summary>
    /// Before turning the fog off, copies its texture into tmpFog. On turning it back on, resets
    /// the fog and restores that copy as a square using the current x size.
    /// </summary>
    public void SetVisibility()
    {
        //關閉迷霧 暫存迷霧圖
        if (fog.enabled)
        {
            tmpFog = new Color32[fog.fogOfWarTextureData.Length];
            fog.fogOfWarTextureData.CopyTo(tmpFog, 0);
        }
        
        fog.enabled = !fog.enabled;

        if (fog.enabled)
        {
            fog.ResetFogOfWar();
            fog.fogOfWarCenter = Vector3.zero;
            fog.fogOfWarSize = new Vector3(fog.fogOfWarSize.x, 0, fog.fogOfWarSize.x);
            fog.fogOfWarTextureData = tmpFog;
        }
    }

    /// <summary>
    /// Stores the size that ReloadFog later uses to rebuild the area.
    /// </summary>
    public void SetFogSize(Vector3 _size)
    {
        fogSize = _size;
        fog.fogOfWarSize = new Vector3(fogSize.x + 20, 0, fogSize.x + 20);
    }

    public void OpenColorPicker()
    {
        colorPicker.gameObject.SetActive(!colorPicker.gameObject.activeSelf);
        // Each toggle resyncs the picker to the current fog color.
        colorPicker.CurrentColor = fog.color;
    }

    public void CloseColorPicker()
    {
        colorPicker.gameObject.SetActive(false);
    }

    public void SetFogWeight(float _value)
    {
        weight = _value;
        txtFogWeight.text = weight.ToString("F1");
    }
    
    public void SetRadius(float _value)
    {
        radius = _value;
        txtRadius.text = radius.ToString("F1");
    }

    /// <summary>
    /// Copies the saved pixels into two separate arrays. tmpFog becomes the fog's texture, and
    /// fogData marks that loaded data exists. fogColor needs four entries in r, g, b, a order.
    /// </summary>
    public void LoadFogData(MarsformData.FogOfWarData _data)
    {
        fogData = new Color32[_data.fog.Length];
        tmpFog = new Color32[_data.fog.Length];

        for (int i = 0; i < _data.fog.Length; i++)
        {
            fogData[i] = _data.fog[i];
            tmpFog[i] = _data.fog[i];
        }

        fogSize = _data.fogSize;
        
        fogColor = new Color(_data.fogColor[0], _data.fogColor[1], _data.fogColor[2], _data.fogColor[3]);

        
        fog.enabled = true;
        
        fog.ResetFogOfWar();
        fog.fogOfWarCenter = Vector3.zero;
        fog.fogOfWarSize = new Vector3(_data.fogSize.x + 20, 0, _data.fogSize.x + 20);
        fog.fogOfWarTextureData = tmpFog;
        fog.color = fogColor;
    }

    /// <summary>
    /// Runs on both gaining and losing focus.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        StartCoroutine(ReloadFog());
    }

    /// <summary>
    /// Works only when the fog is on and data was loaded. It snapshots the current texture and
    /// color, resets the fog, and keeps the center at (1,0,0) for one frame. It then returns the
    /// center to the origin and reassigns the size, texture and color.
    /// </summary>
    IEnumerator ReloadFog()
    {
        if (fog.enabled)
        {
            if (fogData != null)
            {
                
                Color32[] currentFog = fog.fogOfWarTextureData;
                fogColor = fog.color;
                tmpFog = new Color32[currentFog.Length];

                for (int i = 0; i < currentFog.Length; i++)
                {
                    tmpFog[i] = currentFog[i];
                }    
            
                fog.enabled = true;
        
                fog.ResetFogOfWar();
                fog.fogOfWarCenter = new Vector3(1, 0, 0);
                yield return null;
                fog.fogOfWarCenter = Vector3.zero;
                fog.fogOfWarSize = new Vector3(fogSize.x + 20, 0, fogSize.x + 20);
                fog.fogOfWarTextureData = tmpFog;
                fog.color = fogColor;
            }
        }
    }
}
}
