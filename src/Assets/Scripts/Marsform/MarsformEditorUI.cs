/*
 * Runs the terrain-editor scene's interface and ties its editor components together. Start reads
 * the tooltip preference, sets the default map size, subscribes erosion progress to the progress
 * bar and animates the start window. LateUpdate handles delayed tooltips, temporary brush swaps
 * and radius and weight changes made by holding a key and scrolling. ShowInspector switches panels
 * and sets which editor and spawner groups are active. The project methods create, save, load and
 * preview maps under mapPath/mapName, and MapCheck reports whether a map is ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DarkTonic.MasterAudio;
using UnityEngine.UI;
using UnityEngine.Serialization;
using I2.Loc;
using System.IO;
using AldaZa.Steamworks;

namespace Marsform
{
    public class MarsformEditorUI : MonoBehaviour
    {
        //Components
        public MarsformSaveLoad marsformSave;
        /// <summary>
        /// Terrain editor; brush, radius, weight, terraces, material and terrain size all go
        /// through it.
        /// </summary>
        public MarsformTerrainEditor te;
        public MarsformSpawnerEditor se;
        public MarsformFogEditor fe;
        public MarsformCameraNavigation ce;
        public MarsformTopologyGenerator topologyGenerator;
        public MarsformTutorial marsformTutorial;
        public AudioMusicStreamer musicStreamer;
        public Camera previewCamera;
        public ReflectionProbe reflectionProbe;

        //Userinterface
        public GameObject mouseHeadUp;
        public Text mouseHeadUpTxt;
        public List<GameObject> inspectors = new List<GameObject>();
        public CanvasGroup inspectorGroup;
        /// <summary>
        /// Seconds a tooltip waits after ShowTooltip before LateUpdate shows it.
        /// </summary>
        public float tooltipTime = 0f;
        /// <summary>
        /// Time of the last ShowTooltip call, used to measure that delay.
        /// </summary>
        private float lastTooltipTime = 0f;
        private bool tooltipActive = false;
        public FileBrowser fileBrowser;

        //Project
        public string mapPath = string.Empty;
        public string mapName = string.Empty;
        public string mapDescription = string.Empty;
        public Texture2D previewImage;
        public Texture2D defaultThumbnail;
        public ulong workshopID;
        public string workshopPath = string.Empty;
        private bool showTooltip = true;

        //Input
        private int lastBrushIndex = -1;
        float inputTimeInterval = 0.05f;
        /// <summary>
        /// Key that started a temporary brush; when it is released, LateUpdate restores
        /// lastBrushIndex.
        /// </summary>
        KeyCode lastKeyInput;
        float inputTimer = 0f;

        //Progress
        string progressStatusText = string.Empty;
        /// <summary>
        /// Kept with progressStatusText, which holds the label so SetProgress can add a percentage
        /// to it.
        /// </summary>
        float progress = 0;

        //Temporary Variables
        private float tmpWeight = 0.02f;

        //UI Elements
        [Header("UI")]
        public RectTransform toolbar;
        public RectTransform topbar;
        public CanvasGroup shadingBarGroup;
        public CanvasGroup startWindowGroup;
        public Button btnNewWindowCreate;
        public Text txtNewWindowProjectName;
        public Text txtNewWindowDescription;
        public Toggle toggleSettingsMapSizeS;
        public Toggle toggleSettingsMapSizeM;
        public Toggle toggleSettingsMapSizeL;

        public GameObject progressWindow;
        public Image progressBar;
        public Text txtProgressStatus;
        public Image progressBarBG;
        public Image spinnerProgress;

        public Text txtTitle;

        public GameObject btnWorkshop;
        public GameObject btnWorkshopStartWindow;
        public GameObject btnPublish;
        public GameObject resetTerrainDialog;
        public GameObject resetFogDialog;
        public GameObject cameraUI;
        public Image cameraFlash;
        public GameObject publishWindow;
        public GameObject cameraPreviewWindow;
        public RawImage cameraPreviewWindowTexture;

        [Header("Terraform")]
        public GameObject terracesTitle;
        public Slider terracesSlider;
        public Slider radiusSlider;
        public Slider weightSlider;
        public Text txtRadius;
        public Text txtWeight;
        public Text txtTerraces;

        [Header("New window")]
        public GameObject newWindow;
        public InputField newProjectInputField;

        [Header("Start window")]
        public GameObject startWindow;

        [Header("Save As")]
        public GameObject saveAsWindow;
        public InputField saveAsTxt;

        [Header("Tooltip")]
        public Toggle tooltipToggle;
        public RectTransform tooltip;
        public Text txtTooltip;

        /// <summary>
        /// Material chosen in the shading bar; -1 selects the wireframe material.
        /// </summary>
        int currentMaterialIndex = 0;
        /// <summary>
        /// Material that SetShaded goes back to after wireframe view.
        /// </summary>
        int oldMaterialIndex = 0;
        /// <summary>
        /// Index of the open inspector; -1 before any has been opened. ShowInspector compares
        /// against it to toggle the panel.
        /// </summary>
        public int currentInspector = -1;

        /// <summary>
        /// Sets up paths, preferences, event hooks and the default medium map before the start
        /// window fades in.
        /// </summary>
        public void Start()
        {
            // Maps are stored under persistentDataPath/Marsform/Maps, and each project gets its
            // own folder named after mapName.
            mapPath = Path.Combine(Path.Combine(Application.persistentDataPath, "Marsform"), "Maps");

            //Preferences
            float tooltipValue = PlayerPrefs.GetFloat("MARSFORMTOOLTIP");
            // PlayerPrefs.GetFloat returns 0 when the key has never been saved, so only a stored
            // -1 turns tooltips off.
            if (tooltipValue == -1) 
            {
                showTooltip = false;
                tooltipToggle.SetValue(false);
            }
            else if (tooltipValue == 1) 
            {
                showTooltip = true;
                tooltipToggle.SetValue(true);
            }
            else
            {
                showTooltip = true;
                tooltipToggle.SetValue(true);
            }

            // SetProgress drives the progress bar during erosion; OnDestroy removes this handler.
            FastErosion.onProgress += SetProgress;
            // The create button reads the project name and description from the new-project window
            // at click time.
            btnNewWindowCreate.onClick.AddListener(() => CreateNewProject(txtNewWindowProjectName, txtNewWindowDescription));

            // Index 1 is the 384 x 384 map, so every session starts medium-sized until a project
            // is loaded or the size is changed.
            SetTerrainSize(1);
            musicStreamer.StartStream(new OnStartGameEvent());

            //Animate Start Window
            RectTransform startLogo = startWindowGroup.GetComponent<RectTransform>();
            // The fade and the scale both start at time 0, so the window fades in over 0.5 s while
            // it scales to full size over 1 s.
            Sequence startSequence = DOTween.Sequence();
            startSequence.Append(startWindowGroup.DOFade(1, 0.5f));
            startSequence.Insert(0, startLogo.DOScale (new Vector3(1, 1, 1), 1f));
            startSequence.Play();
            

            // The workshop button on the start window needs both a running Steam client and Steam
            // not being turned off in the debug settings.
            if (SteamManager.Initialized && !DebugManager.Instance.deactivateSteam)
            {
                btnWorkshopStartWindow.SetActive(true);
            }
            else
            {
                btnWorkshopStartWindow.SetActive(false);
            }

        }

        /// <summary>
        /// Removes the erosion progress handler so no callbacks reach this UI after it is
        /// destroyed.
        /// </summary>
        private void OnDestroy()
        {
            FastErosion.onProgress -= SetProgress;
        }

        /// <summary>
        /// Runs after the frame's updates, so brush and slider changes made here use this frame's
        /// input.
        /// </summary>
        public void LateUpdate()
        {
            if (tooltipActive)
            {
                // The tooltip appears only after tooltipTime has passed since ShowTooltip and then
                // follows the mouse, 20 px to the right.
                if (Time.time > lastTooltipTime + tooltipTime)
                {
                    tooltip.gameObject.SetActive(true);
                    tooltip.transform.position = Input.mousePosition + new Vector3 (20, 0, 0);
                }
            }

            //Brush toggle
            if (te.IsEnabled)
            {
                // Holding Left Alt swaps raise (0) and level (1); any other brush switches to
                // level. The old brush comes back when the key is released.
                if (Input.GetKeyDown(KeyCode.LeftAlt))
                {
                    lastBrushIndex = te.currentBrushIndex;
                    lastKeyInput = KeyCode.LeftAlt;
                    // For example, brush 3 pressed with Alt becomes brush 1 and goes back to 3 on
                    // release.
                    if (lastBrushIndex == 0)
                    { //raise
                        te.SetBrush(1);
                    }
                    else if (lastBrushIndex == 1)
                    { //level
                        te.SetBrush(0);
                    }
                    else
                    {
                        te.SetBrush(1);
                    }
                }
                //Smooth
                if (Input.GetKeyDown(KeyCode.LeftShift))
                {
                    // Holding Left Shift switches to the smooth brush (5) for as long as the key
                    // is held.
                    lastBrushIndex = te.currentBrushIndex;
                    lastKeyInput = KeyCode.LeftShift;
                    te.SetBrush(5);
                }
            }

            //Radius & Weight
            if (Input.GetKey(KeyCode.N))
            {
                // Holding N and scrolling changes the brush radius by radiusStep per notch and
                // shows the value next to the mouse.
                mouseHeadUp.SetActive(true);
                mouseHeadUpTxt.text = te.radius.ToString();
                if (Input.GetAxis("Mouse ScrollWheel") < 0f)
                {
                    te.radius -= te.radiusStep;
                }
                if (Input.GetAxis("Mouse ScrollWheel") > 0f)
                {
                    te.radius += te.radiusStep;
                }
                // The radius is kept between 1 and 100 as a whole number and copied to the slider
                // so both stay in step.
                te.radius = (int)Mathf.Clamp(te.radius, 1, 100);
                radiusSlider.SetValue(te.radius);
            }
            if (Input.GetKey(KeyCode.M))
            {
                mouseHeadUp.SetActive(true);
                // The weight is shown ten times larger: tmpWeight 0.02 is shown as "0.20", and the
                // clamped range 0 to 0.1 is shown as 0.00 to 1.00.
                mouseHeadUpTxt.text = (tmpWeight * 10).ToString("F2");
                if (Input.GetAxis("Mouse ScrollWheel") < 0f)
                {
                    tmpWeight -= te.weightStep;
                }
                if (Input.GetAxis("Mouse ScrollWheel") > 0f)
                {
                    tmpWeight += te.weightStep;
                }
                tmpWeight = Mathf.Clamp(tmpWeight, 0f, 0.1f);
                weightSlider.SetValue(tmpWeight);
                // SetWeight divides by 10 again, so tmpWeight 0.02 gives the terrain editor a
                // weight of 0.002.
                SetWeight(tmpWeight);
            }
            if ((Input.GetKeyUp(KeyCode.N)) || (Input.GetKeyUp(KeyCode.M)))
            {
                mouseHeadUp.SetActive(false);
            }

            //reset from temp brush
            if (Input.GetKeyUp(lastKeyInput))
            {
                // Restores the brush saved when Alt or Shift was pressed.
                te.SetBrush(lastBrushIndex);
            }
        }

        /// <summary>
        /// Shows only the inspector at _index, fades the panel group in or out, sets which editors
        /// are active for that panel and updates the tutorial.
        /// </summary>
        public void ShowInspector(int _index)
        {
            // Tracks whether the panel will be visible once the fade ends; the tutorial check at
            // the end depends on it.
            bool inspectorVisible = inspectorGroup.alpha == 1f;
            for (int i = 0; i < inspectors.Count; i++)
            {
                //De-/Activate Inspector
                if (i == _index)
                {
                    inspectors[i].SetActive(true);
                    // Choosing the open inspector again toggles the panel: fade out if fully
                    // visible, otherwise fade in. Choosing a different one always fades in.
                    if (i == currentInspector)
                    {
                        if (inspectorGroup.alpha == 1f)
                        {
                            inspectorGroup.DOFade(0, 0.2f);
                            inspectorVisible = false;
                        }
                        else
                        {
                            inspectorGroup.DOFade(1, 0.2f);
                            inspectorVisible = true;
                        }
                    }
                    else
                    {
                        inspectorGroup.DOFade(1, 0.2f);
                        inspectorVisible = true;
                    }
                    currentInspector = i;
                }
                else
                {
                    inspectors[i].SetActive(false);
                }
            }

            // Any panel change closes the fog colour picker, including a switch to the fog panel
            // itself.
            fe.CloseColorPicker();

            // Each case turns the terrain and fog editors on or off and sets the spawner, grid and
            // crystal groups' visibility for that panel. Indices 0 and 3 use the default case.
            switch (_index)
            {
                case 1:
                    te.IsEnabled = false;
                    fe.IsEnabled = false;
                    // Panel 1 regenerates the topology view each time it opens.
                    topologyGenerator.Generate();
                    se.SetSpawnerGroupVisibility(false, false);
                    se.SetGridGroupVisibility(false, false);
                    se.SetCrystalGroupVisibility(true, false);
                    break;
                case 2:
                    te.IsEnabled = true;
                    fe.IsEnabled = false;
                    se.SetSpawnerGroupVisibility(false, false);
                    se.SetGridGroupVisibility(true, false);
                    se.SetCrystalGroupVisibility(true, false);
                    break;
                case 4:
                    te.IsEnabled = false;
                    fe.IsEnabled = false;
                    se.SetSpawnerGroupVisibility(false, false);
                    se.SetCrystalGroupVisibility(false, false);
                    se.SetGridGroupVisibility(true, true);
                    break;
                case 5:
                    te.IsEnabled = false;
                    fe.IsEnabled = false;
                    se.spawnMode = MarsformSpawnerEditor.SpawnMode.crystal;
                    se.lockDrag = false;
                    se.SetSpawnerGroupVisibility(false, false);
                    se.SetGridGroupVisibility(true, false);
                    se.SetCrystalGroupVisibility(true, true);
                    se.snapToGrid = true;
                    break;
                case 6:
                    te.IsEnabled = false;
                    fe.IsEnabled = false;
                    se.spawnMode = MarsformSpawnerEditor.SpawnMode.path;
                    se.lockDrag = false;
                    se.SetSpawnerGroupVisibility(true, true);
                    se.SetGridGroupVisibility(true, false);
                    se.SetCrystalGroupVisibility(true, false);
                    se.snapToGrid = false;
                    break;
                case 7:
                    te.IsEnabled = false;
                    fe.IsEnabled = true;
                    se.lockDrag = true;
                    if (fe.firstTime)
                    {
                        fe.colorField.color = fe.fog.color;
                        fe.firstTime = false;
                    }
                    se.SetSpawnerGroupVisibility(true, false);
                    se.SetGridGroupVisibility(false, false);
                    se.SetCrystalGroupVisibility(true, false);
                    break;
                case 8:
                    te.IsEnabled = false;
                    fe.IsEnabled = false;
                    // The settings panel sets the size toggle from the current terrain width. Only
                    // the sizes 256, 384 and 512 that SetTerrainSize uses match a toggle.
                    float size = te.terrain.terrainData.size.x;
                    if (size == 256)
                    {
                        this.toggleSettingsMapSizeS.SetValue (true);
                    }
                    else if (size == 384)
                    {
                        this.toggleSettingsMapSizeM.SetValue (true);
                    }
                    else if (size == 512)
                    {
                        this.toggleSettingsMapSizeL.SetValue (true);
                    }
                    se.SetSpawnerGroupVisibility(false, false);
                    se.SetGridGroupVisibility(false, false);
                    se.SetCrystalGroupVisibility(true, false);
                    break;
                default:
                    te.IsEnabled = false;
                    fe.IsEnabled = false;
                    se.SetSpawnerGroupVisibility(false, false);
                    se.SetGridGroupVisibility(false, false);
                    se.SetCrystalGroupVisibility(true, false);

                    // Here the workshop and publish buttons depend only on Steam being
                    // initialized, without the debug check used in Start.
                    if (SteamManager.Initialized) 
                    {
                        btnWorkshop.SetActive(true);
                        btnPublish.SetActive(true);
                    }
                    else
                    {
                        btnWorkshop.SetActive(false);
                        btnPublish.SetActive(false);
                    }
                    break;
            }

            //handle tutorials
            if (marsformTutorial.tutorialVisible)
            {
                // A tutorial page is shown only for panels 1 to 7 while the panel is visible;
                // anything else, including closing a panel by choosing it again, ends the
                // tutorial.
                if ((_index > 0) && (_index < 8) && inspectorVisible)
                {
                    marsformTutorial.ShowTutorial(_index);
                }
                else
                {
                    marsformTutorial.EndTutorial();
                }
            }
        }

        public void HideInspector()
        {
            inspectorGroup.DOFade(0, 0.2f);
        }

        /// <summary>
        /// Sets the tooltip text at once, but LateUpdate shows it only after tooltipTime. Nothing
        /// happens when tooltips are turned off.
        /// </summary>
        public void ShowTooltip(string _id)
        {
            if (!showTooltip)
            {
                return;
            }
            // Keys are looked up under the "Marsform/" category and shown in upper case.
            string tTip = LocalizationManager.GetTranslation("Marsform/" + _id).ToUpper ();
            lastTooltipTime = Time.time;
            tooltipActive = true;
            txtTooltip.text = tTip;
        }

        public void HideTooltip()
        {
            tooltipActive = false;
            tooltip.gameObject.SetActive(false);
        }

        /// <summary>
        /// Stores 1 or -1 so Start can tell an explicit "off" apart from a preference that was
        /// never saved.
        /// </summary>
        public void SetTooltipSetting(bool _value)
        {
            if (_value)
            {
                PlayerPrefs.SetFloat("MARSFORMTOOLTIP", 1f);
                showTooltip = true;
            }
            else
            {
                PlayerPrefs.SetFloat("MARSFORMTOOLTIP", -1f);
                showTooltip = false;
            }
        }

        /// <summary>
        /// Indices 0, 1 and 2 give 256, 384 and 512 world units; any other index keeps the current
        /// size but still recentres the terrain and reloads its data.
        /// </summary>
        public void SetTerrainSize (int _index)
        {
            switch (_index)
            {
                case 0:
                    te.terrain.terrainData.size = new Vector3 (256, 100, 256);
                    reflectionProbe.size = new Vector3 (256, 150, 256);
                    fe.SetFogSize (new Vector3 (256, 0, 256));
                    break;
                case 1:
                    te.terrain.terrainData.size = new Vector3 (384, 100, 384);
                    reflectionProbe.size = new Vector3 (384, 150, 384);
                    fe.SetFogSize (new Vector3 (384, 0, 384));
                    break;
                case 2:
                    te.terrain.terrainData.size = new Vector3 (512, 100, 512);
                    reflectionProbe.size = new Vector3 (512, 150, 512);
                    fe.SetFogSize (new Vector3 (512, 0, 512));
                    break;
            }

            // Places the terrain so its centre is at the origin, at -50 in height with 100 units
            // of height, e.g. 384 gives a corner at (-192, -50, -192). World height 0 is then
            // halfway up, which MapCheck relies on.
            te.terrain.gameObject.transform.position = new Vector3 (-te.terrain.terrainData.size.x / 2, -50, -te.terrain.terrainData.size.z / 2);
            // The terrain editor reloads its terrain data after the resize.
            te.GetTerrainData ();
        }

        public void SetRadius(float _value)
        {
            // The slider value is cut to a whole number, e.g. 12.7 becomes 12.
            te.radius = (int) _value;
            txtRadius.text = te.radius.ToString();
        }

        public void SetWeight(float _value)
        {
            // The slider works on a scale ten times the terrain weight and its label ten times the
            // slider: 0.05 gives a weight of 0.005 and the label "0.50".
            float w = _value / 10;
            te.weight = w;
            txtWeight.text = (_value * 10).ToString("F2");
        }

        public void SetTerraces(float _value)
        {
            te.terraces = (int) _value;
            txtTerraces.text = te.terraces.ToString ();
        }

        public void SetTerracesUI (bool _visible)
        {
            terracesSlider.gameObject.SetActive (_visible);
            terracesTitle.gameObject.SetActive (_visible);
        }

        /// <summary>
        /// The progress window opens with a bar instead of a spinner; SetProgress, hooked to
        /// erosion progress in Start, fills it and closes it.
        /// </summary>
        public void ErodeTerrain()
        {
            ShowProgressWindow ("ERODING_ ", false);
            te.ErodeTerrain ();
        }

        /// <summary>
        /// With _spinner false a bar starting at width 0 is shown; with true an endlessly rotating
        /// spinner is shown. The label is kept for SetProgress.
        /// </summary>
        public void ShowProgressWindow(string _status, bool _spinner)
        {
            progressWindow.SetActive (true);
            txtProgressStatus.text = _status;
            progressStatusText = _status;
            if (!_spinner) 
            {
                progressBar.gameObject.SetActive (true);
                progressBarBG.gameObject.SetActive (true);
                spinnerProgress.gameObject.SetActive (false);
                progressBar.rectTransform.sizeDelta = new Vector2 (0, 5);
            }
            else
            {
                progressBar.gameObject.SetActive (false);
                progressBarBG.gameObject.SetActive (false);
                spinnerProgress.gameObject.SetActive (true);
                // Incremental loops add 360 degrees on each loop, so the spinner keeps turning in
                // the same direction.
                spinnerProgress.rectTransform.DORotate(new Vector3(0, 0, 360), 1, RotateMode.Fast).SetLoops(-1, LoopType.Incremental);
            }
        }

        public void HideProgressWindow()
        {
            progressWindow.SetActive (false);
        }

        /// <summary>
        /// Takes a value from 0 to 1, e.g. 0.5 gives the label "&lt;status&gt; 50 %" and a bar 135
        /// of 270 px wide.
        /// </summary>
        public void SetProgress(float _progress)
        {
            string per = _progress * 100 + " %";
            txtProgressStatus.text = progressStatusText + " " + per;

            float barSize = 270 * _progress;
            progressBar.rectTransform.sizeDelta = new Vector2 (barSize, 5);

            // The window closes itself only when exactly 1 is reported.
            if (_progress == 1)
            {
                progressWindow.SetActive (false);
            }
        }

        public void ShowResetTerrainDialog()
        {
            resetTerrainDialog.SetActive (true);
        }

        public void HideResetTerrainDialog()
        {
            resetTerrainDialog.SetActive (false);
        }

        public void ShowResetFogDialog()
        {
            resetFogDialog.SetActive (true);
        }

        public void HideResetFogDialog()
        {
            resetFogDialog.SetActive (false);
        }

        /// <summary>
        /// Choosing -1 (wireframe) through this method first saves the current material so
        /// SetShaded can restore it.
        /// </summary>
        public void SetMaterial(int _index)
        {
            if(_index == -1)
            {
                oldMaterialIndex = currentMaterialIndex;
            }
            currentMaterialIndex = _index;
            te.SetMaterial(_index);
        }

        /// <summary>
        /// Restores the material saved before wireframe view was turned on.
        /// </summary>
        public void SetShaded()
        {
            te.SetMaterial(oldMaterialIndex);
            currentMaterialIndex = oldMaterialIndex;
        }

        /// <summary>
        /// Switches to wireframe and saves the current material first; currentMaterialIndex itself
        /// is left unchanged.
        /// </summary>
        public void SetWire()
        {
            te.SetMaterial(-1);
            oldMaterialIndex = currentMaterialIndex;
        }

        public void PauseMusic()
        {
            musicStreamer.PauseStream ();
        }

        public void PlayMusic()
        {
            musicStreamer.UnpauseStream ();
        }

        public void NextMusic()
        {
            musicStreamer.PlayStream ();
        }

        ///First time, when new project is created.
        public void CreateNewProject(Text _name, Text _description)
        {
            // Terrain and spawners are reset first so the fog can be set up from the new terrain's
            // size.
            te.ResetTerrain ();
            se.Reset ();
            fe.SetFirstTimeFog (te.terrainData.size);

            //create new project map folder w name based on project name, when project name already exist use renamed version
            string projectPath = Path.Combine(fileBrowser.rootPath, _name.text);
            // If a folder with the name already exists, suffixes _0, _1 and so on are tried until
            // a free one is found, e.g. "Crater" becomes "Crater_0", then "Crater_1".
            if (Directory.Exists(projectPath))
            {
                int inc = 0;
                while(Directory.Exists(projectPath))
                {
                    // mapName takes the suffixed name, so saving and the preview image use the
                    // renamed folder.
                    mapName = _name.text + "_" + inc++;
                    projectPath = Path.Combine(fileBrowser.rootPath, mapName);
                }
            }
            else
            {
                mapName = _name.text;
            }
            // The folder is created before SaveProject and CreateDefaultPreviewImage write into
            // it.
            Directory.CreateDirectory (projectPath);

            //get description
            mapDescription = _description.text;

            //activate ui and file structure
            CloseNewWindow ();
            CloseStartWindow ();
            ShowToolbars ();

            // The camera is reset so each new map opens from the same view.
            ce.ResetCamera ();

            // Saving starts a coroutine, while the default preview is written at once, in this
            // same call.
            SaveProject ();
            // Every new project gets the default thumbnail as preview.png until a screenshot is
            // taken.
            CreateDefaultPreviewImage ();
        }

        /// <summary>
        /// Slides the toolbar and top bar to their shown positions over 1 s and fades in the
        /// shading bar.
        /// </summary>
        private void ShowToolbars()
        {
            //activate ui
            toolbar.DOAnchorPosX (0, 1, false);
            topbar.DOAnchorPosY (0, 1, false);
            shadingBarGroup.DOFade (1, 0.2f);
        }

        /// <summary>
        /// Moves the bars back to their hidden offsets of 60 and 40 px.
        /// </summary>
        private void HideToolbars()
        {
            toolbar.DOAnchorPosX (60, 1, false);
            topbar.DOAnchorPosY (40, 1, false);
        }

        /// <summary>
        /// Only one of the new-project and save-as windows is open at a time; the name field gets
        /// focus so the user can type right away.
        /// </summary>
        public void OpenNewWindow()
        {
            newWindow.gameObject.SetActive (true);
            saveAsWindow.gameObject.SetActive (false);
            fileBrowser.CloseFileBrowser ();
            newProjectInputField.Select ();
            newProjectInputField.ActivateInputField();
        }

        public void CloseNewWindow()
        {
            newWindow.gameObject.SetActive (false);
        }

        public void CloseStartWindow()
        {
            startWindow.SetActive (false);
        }

        /// <summary>
        /// The inspector and publish window are hidden while the camera overlay is up, so they stay
        /// out of the view used for the shot.
        /// </summary>
        public void ShowCamera()
        {
            HideInspector ();
            publishWindow.SetActive (false);
            cameraUI.SetActive (true);
            cameraPreviewWindow.SetActive (false);
        }

        /// <summary>
        /// Called when the flash tween finishes; it swaps the camera overlay for the preview of the
        /// captured image.
        /// </summary>
        public void HideCamera()
        {
            cameraUI.SetActive (false);
            ShowCameraPreviewWindow ();
        }

        /// <summary>
        /// Closes the camera overlay without showing a preview.
        /// </summary>
        public void CancelCamera()
        {
            cameraUI.SetActive (false);
        }

        public void ShowCameraPreviewWindow()
        {
            cameraPreviewWindow.SetActive (true);
            cameraPreviewWindowTexture.texture = previewImage;
        }

        public void HideCameraPreviewWindow()
        {
            cameraPreviewWindow.SetActive (false);
        }

        /// <summary>
        /// Writes the default thumbnail as preview.png into the current project's folder, replacing
        /// any earlier preview.
        /// </summary>
        public void CreateDefaultPreviewImage()
        {
            string midPath = Path.Combine(mapPath, mapName);
            string mapPathMid = Path.Combine(midPath, "preview.png");
            byte[] bytes = defaultThumbnail.EncodeToPNG();
            File.WriteAllBytes (mapPathMid, bytes);
        }

        public void CreatePreviewImage()
        {
            // The flash fades to 0.3 and back, two loops of 0.2 s, then shows the preview; the
            // image below is captured in this same call, before the flash ends.
            cameraFlash.DOFade(0.3f, 0.2f).SetLoops(2, LoopType.Yoyo).OnComplete(() => HideCamera ());

            string midPath = Path.Combine(mapPath, mapName);
            string mapPathMid = Path.Combine(midPath, "preview.png");

            // The preview is 720 x 405 pixels, a 16:9 shape.
            int width = 720;
            int height = 405;

            // A 24-bit depth buffer is asked for so the scene is drawn with correct depth.
            RenderTexture renderTex = new RenderTexture(width, height, 24);
            previewCamera.targetTexture = renderTex;
            // ReadPixels reads from the active render texture, so the camera's target must be
            // active before rendering and reading.
            RenderTexture.active = previewCamera.targetTexture;
            previewCamera.Render();

            // The texture takes the render texture's size and receives the pixels read from it.
            previewImage = new Texture2D(previewCamera.targetTexture.width, previewCamera.targetTexture.height);
            previewImage.ReadPixels(new Rect(0, 0, previewCamera.targetTexture.width, previewCamera.targetTexture.height), 0, 0);
            previewImage.Apply();

            RenderTexture.active = renderTex;
            // Clearing the target makes the preview camera stop drawing into the render texture.
            previewCamera.targetTexture = null;
            
            // The PNG overwrites preview.png in mapPath/mapName, which CreateNewProject and
            // SaveAsProject also write to.
            byte[] bytes = previewImage.EncodeToPNG();
            File.WriteAllBytes(mapPathMid, bytes);
        }

        public void OpenSaveAs()
        {
            saveAsWindow.gameObject.SetActive (true);
            newWindow.gameObject.SetActive (false);
            fileBrowser.CloseFileBrowser ();
        }

        public void CloseSaveAs()
        {
            saveAsWindow.gameObject.SetActive (false);
        }

        /// <summary>
        /// Sets the window title and saves into mapPath/mapName on the next frame through
        /// SaveProjectIE.
        /// </summary>
        public void SaveProject()
        {
            string projectPath = Path.Combine (mapPath, mapName);
            Debug.Log ("save project: " + mapName);
            // The title shows the map name as it is now.
            txtTitle.text = "MARSFORM Inc. - " + mapName;
            StartCoroutine (SaveProjectIE(projectPath));
        }

        /// <summary>
        /// Switches the project to the name typed in the save-as field, saves there and copies the
        /// old preview.png into the new folder.
        /// </summary>
        public void SaveAsProject()
        {
            CloseSaveAs ();
            // The old name is kept so the old folder's preview image can be found after mapName
            // changes.
            string oldMapName = mapName;

            mapName = saveAsTxt.text;
            txtTitle.text = "MARSFORM Inc. - " + mapName;

            string midSaveAsPath = Path.Combine (mapPath, mapName);
            // The new folder is created before the save coroutine runs on the next frame.
            Directory.CreateDirectory (midSaveAsPath);

            Debug.Log ("save project: " + mapName);
            // The coroutine saves one frame later, while the preview is copied in this call.
            StartCoroutine (SaveProjectIE (midSaveAsPath));

            //copy preview image
            string oldPath = Path.Combine(Path.Combine(mapPath, oldMapName), "preview.png");
            string newPath = Path.Combine(Path.Combine(mapPath, mapName), "preview.png");
            // The copy expects preview.png in the old folder; CreateNewProject writes one for
            // every new project.
            File.Copy (oldPath, newPath);
        }

        /// <summary>
        /// Shows the spinner, waits one frame so it is drawn, and only then runs the save.
        /// </summary>
        IEnumerator SaveProjectIE(string _path)
        {
            ShowProgressWindow (LocalizationManager.GetTranslation("Marsform/SAVING"), true);
            // Without this frame the save would run before the spinner is drawn.
            yield return null;
            // The save uses the name and description the UI holds now.
            marsformSave.SaveProject (_path, mapName, mapDescription);
        }

        /// <summary>
        /// Loads on the next frame through LoadProjectIE so the loading spinner can appear first.
        /// </summary>
        public void LoadProject(string _path)
        {
            Debug.Log ("load project: " + _path);
            StartCoroutine (LoadProjectIE (_path));
        }

        /// <summary>
        /// Resets the editors, closes the browser and start window, shows the spinner, waits a
        /// frame and then loads.
        /// </summary>
        IEnumerator LoadProjectIE(string _path)
        {
            // The terrain and spawners are cleared before loading so nothing from the old map is
            // left.
            te.ResetTerrain ();
            se.Reset ();
            fileBrowser.CloseFileBrowser ();
            CloseStartWindow ();
            ShowProgressWindow (LocalizationManager.GetTranslation ("Global/LOADING"), true);
            yield return null;
            // The title and the load call use the mapName field as it stands; this method does not
            // set it.
            txtTitle.text = "MARSFORM Inc. - " + mapName;
            marsformSave.LoadProject (_path, mapName);
            ShowToolbars ();

            ce.ResetCamera ();
        }

        //leaving marsform 
        #region Leaving
        public void QuitMarsform()
        {
            // Goes back to the main scene if it can be loaded; otherwise the application quits.
            if(Application.CanStreamedLevelBeLoaded("01_main"))
            {
                StartCoroutine(LoadMainScene());
            }
            else
            {
                Application.Quit();
            }
        }

        /// <summary>
        /// Loads the main scene in the background and keeps it from activating until the audio has
        /// been reset.
        /// </summary>
        IEnumerator LoadMainScene()
        {
            AsyncOperation _ao = Application.LoadLevelAsync("01_main");
            // With activation held back, Unity stops reporting progress at 0.9, which is why the
            // loop waits for 0.9 and not 1.
            _ao.allowSceneActivation = false;
            while (_ao.progress < 0.9f)
            {
                yield return null;
            }

            // The playlist volume is set back to full before the main scene starts.
            MasterAudio.FadePlaylistToVolume(1, 1); //reset audio

            // When done loading, activate scene and destroy old
            _ao.allowSceneActivation = true;
        }
        #endregion

        //
        // Map Check
        //

        public MapResult MapCheck()
        {
            // Fields the checks below don't set keep their default values.
            MapResult result = new MapResult ();

            Debug.Log ("checkmap");

            //check spawners
            if (se.spawners.Count > 0) 
            {
                // A map needs at least one spawner to count as ready.
                result.spawnerOK = true;
                result.spawnerCount = se.spawners.Count;
                result.mapOK = true;
            }
            else
            {
                result.spawnerOK = false;
                result.spawnerCount = se.spawners.Count;
                result.mapOK = false;
            }

            //check crystals
            if (se.crystals.Count > 0) 
            {
                // Crystals are counted and flagged but don't affect mapOK.
                result.crystalOK = true;
                result.crystalCount = se.crystals.Count;
            }
            else
            {
                result.crystalOK = false;
                result.crystalCount = se.crystals.Count;
            }

            //check holes
            bool isMapOK = false;
            // Samples a 10 x 10 grid of whole-number points from -5 to 4 around the origin,
            // casting down from height 100 for up to 200 units.
            for (int x = -5; x < 5; x++)
            {
                for(int y = -5; y < 5; y++)
                {
                    RaycastHit hit;
                    Vector3 pos = new Vector3 (x, 100, y);
                    // Only the terrain layer is hit; a missed ray leaves the flag as it was.
                    if (Physics.Raycast (pos, -Vector3.up, out hit, 200, te.terrainLayermask))
                    {
                        Vector3 h = hit.point;
                        // A hit counts as good only if it lies strictly between -1 and 1, around
                        // the terrain's mid height; any other hit sets the flag false and stops
                        // the search.
                        if (h.y > -1f)
                        {
                            if (hit.point.y < 1f)
                            {
                                isMapOK = true;
                                continue;
                            }
                        }
                        isMapOK = false;
                        break;
                    }
                }

                // A failed point also ends the outer loop, so one bad point is enough to fail the
                // check.
                if (!isMapOK) 
                {
                    break;
                }
            }

            result.terrainOK = isMapOK;

            // A terrain failure makes the whole map fail even when spawners exist.
            if (!result.terrainOK) 
            {
                result.mapOK = false;
            }

            return result;
        }

        /// <summary>
        /// Result of MapCheck; mapOK is true only when there is at least one spawner and the
        /// terrain check passed.
        /// </summary>
        public class MapResult
        {
            public bool mapOK;
            public bool crystalOK;
            public int crystalCount;
            public bool spawnerOK;
            public int spawnerCount;
            public bool terrainOK;

            /// <summary>
            /// This constructor leaves mapOK at false.
            /// </summary>
            public MapResult(bool _crystalOK, int _crystalCount, bool _spawnerOK, int _spawnerCount, bool _terrainOK)
            {
                crystalOK = _crystalOK;
                crystalCount = _crystalCount;
                spawnerOK = _spawnerOK;
                spawnerCount = _spawnerCount;
                terrainOK = _terrainOK;
            }

            /// <summary>
            /// Used by MapCheck, which fills in the fields itself.
            /// </summary>
            public MapResult()
            {                
            }
        }
    }
}
