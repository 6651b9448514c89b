/*
 * Stores seven color correction values, reads and writes them as JSON per level, and pushes them
 * onto an SCurveContrast and a BrightnessContrastGamma effect. Start loads the file, and the
 * OnGameInitSetupReady event applies the values. PreviewOriginal sets every effect parameter to
 * the neutral 1 without touching colorCorrection, so SetColorCorrection can restore the edited
 * look. Loading and saving use the same path, built from the current DLC name and level.
 */
using UnityEngine;
using Colorful;
using Newtonsoft.Json;
using System.IO;

public class ColorCorrectionManager : MonoBehaviour {

    public SCurveContrast cc;
    public BrightnessContrastGamma bcg;
    public ColorCorrection colorCorrection;

    [System.Serializable]
    public class ColorCorrection
    {
        public float redSteepness;
        public float redGamma;
        public float greenSteepness;
        public float greenGamma;
        public float blueSteepness;
        public float blueGamma;
        public float gamma;

        /// <summary>
        /// All 1, matching the neutral values in PreviewOriginal; used for Reset and for a missing
        /// file.
        /// </summary>
        public ColorCorrection()
        {
            this.redSteepness = 1f;
            this.redGamma = 1f;
            this.greenSteepness = 1f;
            this.greenGamma = 1f;
            this.blueSteepness = 1f;
            this.blueGamma = 1f;
            this.gamma = 1f;
        }
    }

	void Start () {
        LoadCCFile();
    }

    void OnEnable()
    {
        EventManager.instance.AddListener<OnGameInitSetupReady>(SetColorCorrectionOnInit);
    }

    void OnDisable()
    {
        EventManager.instance.RemoveListener<OnGameInitSetupReady>(SetColorCorrectionOnInit);
    }

    private void SetColorCorrectionOnInit(OnGameInitSetupReady _event)
    {
        SetColorCorrection();
    }
	
    public void SetColorCorrection()
    {
        cc.RedSteepness = colorCorrection.redSteepness;
        cc.RedGamma = colorCorrection.redGamma;
        cc.GreenSteepness = colorCorrection.greenSteepness;
        cc.GreenGamma = colorCorrection.greenGamma;
        cc.BlueSteepness = colorCorrection.blueSteepness;
        cc.BlueGamma = colorCorrection.blueGamma;
        bcg.Gamma = colorCorrection.gamma;
    }

    public void PreviewOriginal()
    {
        cc.RedSteepness = 1f;
        cc.RedGamma = 1f;
        cc.GreenSteepness = 1f;
        cc.GreenGamma = 1f;
        cc.BlueSteepness = 1f;
        cc.BlueGamma = 1f;
        bcg.Gamma = 1f;
    }

    public void LoadCCFile()
    {
        // For dlcName D and level L this is
        // StreamingAssets/DLC/D/Levels/L/settings/colorcorrection.json.
        string ccFilePath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Application.streamingAssetsPath, "DLC"), LevelName.Instance.dlcName), "Levels"), LevelName.Instance.level), "settings"), "colorcorrection.json");
        if (File.Exists(ccFilePath))
        {
            StreamReader sr = new StreamReader(ccFilePath);
            string jsonTxt = sr.ReadToEnd();
            sr.Close();
            // Replaces the whole object but does not apply it; SetColorCorrection must run
            // afterwards.
            this.colorCorrection = JsonConvert.DeserializeObject<ColorCorrection>(jsonTxt);
        }
        else
        {
            Debug.Log("color correction file does not exist: "+ccFilePath);
            // With no file, SaveCCFile resets the values to defaults and writes them, creating the
            // file; the settings folder must already exist or the write throws.
            SaveCCFile();
        }
    }

    public void SaveCCFile()
    {
        string ccFilePath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Application.streamingAssetsPath, "DLC"), LevelName.Instance.dlcName), "Levels"), LevelName.Instance.level), "settings"), "colorcorrection.json");
        // The first save for a level writes defaults rather than the current in-memory values.
        if (!File.Exists(ccFilePath))
        {
            this.colorCorrection = new ColorCorrection();
        }

        string content = JsonConvert.SerializeObject(this.colorCorrection, Formatting.Indented, new JsonSerializerSettings {
                                                                                            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                                                                                        });

        File.WriteAllText(ccFilePath, content);
    }
}
