/*
 * Builds a terrain heightmap from one of three LibNoise generators, shows a 128×128 grayscale
 * preview of it, and writes it to a Unity terrain on request. The Select and Set* slider callbacks
 * store settings and then call Generate. Generate takes a fresh seed and rebuilds the chosen
 * generator into the shared noise field. ApplyHeightsIE resamples that same module at full
 * heightmap resolution, so noise stays null until Generate has run. The range setters only move
 * the clamp window, which takes effect on the next apply and never on the preview.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using I2.Loc;
using LibNoise;
using LibNoise.Generator;

namespace Marsform {

    public class MarsformTopologyGenerator : MonoBehaviour {

        public MarsformTerrainEditor terrainEditor;
        public MarsformEditorUI me;
        public Terrain terrain;
        /// <summary>
        /// Preset index: 0 ridged multifractal, 1 Perlin, 2 Billow; with any other value Generate
        /// builds nothing.
        /// </summary>
        int selectedPreset;

        [Header("UI")]
        public RawImage previewImage;
        public Slider octaveCountSlider;
        public Slider frequencySlider;
        public Slider lacunaritySlider;
        public Slider persistenceSlider;

        public Text txtOctaveCount;
        public Text txtFrequency;
        public Text txtLacunarity;
        public Text txtPersistence;
        public Text txtRange;

        //noise
        private int seed;
        /// <summary>
        /// Clamp window applied to each height in ApplyHeightsIE after the falloff.
        /// </summary>
        public float minRange = 0;
        public float maxRange = 1;

        /// <summary>
        /// When set, the terrain editor's CheckSaveZone runs after the new heights are written.
        /// </summary>
        public bool useLanderSaveZone;

        /// <summary>
        /// When on, each height is multiplied by islandProfile, evaluated at the sample's scaled
        /// distance from the map center.
        /// </summary>
        public bool useFalloff = false;
        public float falloffStrength;
        public AnimationCurve islandProfile;

        Texture2D previewTex;

        public Texture2D falloffTex;
        /// <summary>
        /// Rebuilt on every apply that has falloff on.
        /// </summary>
        private float[,] falloffMap;

        //Noise settings
        private ModuleBase noise;
        /// <summary>
        /// Defaults for the noise settings; persistence reaches only Perlin and Billow.
        /// </summary>
        private int octaveCount = 4;
        private float frequency = 0.3f;
        private float lacunarity = 3.0f;
        private float persistence = 4.0f;


        //Noise to heightmap settings
        public float sampleSizeX = 4.0f;
        /// <summary>
        /// Sample window in noise space, x from sampleOffsetX to sampleOffsetX + sampleSizeX
        /// (defaults 2..6, y 1..5). The preview and the apply both use it, so the preview shows the
        /// same shape at lower resolution.
        /// </summary>
        public float sampleSizeY = 4.0f;
        public float sampleOffsetX = 2.0f;
        public float sampleOffsetY = 1.0f;


        /// <summary>
        /// Case 0 does not switch the persistence slider on, because the ridged generator takes no
        /// persistence.
        /// </summary>
        public void Select(int _index){
            selectedPreset = _index;

            switch(_index){
                case 0:
                    octaveCountSlider.gameObject.SetActive(true);
                    frequencySlider.gameObject.SetActive(true);
                    lacunaritySlider.gameObject.SetActive(true);
                    break;
                case 1: 
                    octaveCountSlider.gameObject.SetActive(true);
                    frequencySlider.gameObject.SetActive(true);
                    lacunaritySlider.gameObject.SetActive(true);
                    persistenceSlider.gameObject.SetActive(true);
                    break;
                case 2: 
                    octaveCountSlider.gameObject.SetActive(true);
                    frequencySlider.gameObject.SetActive(true);
                    lacunaritySlider.gameObject.SetActive(true);
                    persistenceSlider.gameObject.SetActive(true);
                    break;
            }

            Generate();
        }

        public void SetOctaveCount(float _value){
            // Rounds to one decimal and then truncates, so 4.56 becomes 4.6 on the label and 4
            // octaves.
            _value = Mathf.Round(_value * 10f) / 10f;
            octaveCount = (int)_value;
            txtOctaveCount.text = _value.ToString("F1");
            Generate();
        }

        public void SetFrequency(float _value){
            _value = Mathf.Round(_value * 10f) / 10f;
            frequency = _value;
            txtFrequency.text = _value.ToString("F1");
            Generate();
        }

        public void SetLacunarity(float _value){
            _value = Mathf.Round(_value * 10f) / 10f;
            lacunarity = _value;
            txtLacunarity.text = _value.ToString("F1");
            Generate();
        }

        public void SetPersistence(float _value){
            _value = Mathf.Round(_value * 10f) / 10f;
            persistence = _value;
            txtPersistence.text = _value.ToString("F1");
            Generate();
        }

        public void SetMinRange(float _value){
            // Inverts the slider, so 0.2 gives a minRange of 0.3. The label maps 0..1 onto -1..1
            // with *2-1, so 0.3 shows as -0.4.
            float f = 0.5f - _value;
            f = Mathf.Round(f * 10f) / 10f;
            minRange = f;
            txtRange.text = (minRange * 2 - 1).ToString("F1") + " - " + (maxRange * 2 - 1).ToString("F1");
        }

        public void SetMaxRange(float _value){
            _value = Mathf.Round(_value * 10f) / 10f;
            maxRange = _value;
            txtRange.text = minRange.ToString("F1") + " - " + maxRange.ToString("F1");
        }

        public void Generate(){
            // Every call takes a new tick-count seed, so each slider move gives a different
            // terrain. Storing the generator in noise lets the apply reuse exactly what the
            // preview showed.
            seed = System.Environment.TickCount;
            switch(selectedPreset){
                case 0: 
                    RidgedMultifractal();
                    break;
                case 1:
                    Perlin();
                    break;
                case 2:
                    Billow(); 
                    break;
            }
        }

        void RidgedMultifractal(){
            RidgedMultifractal generator = new RidgedMultifractal();
            generator.Seed = seed;
            generator.OctaveCount = octaveCount;
            generator.Frequency = frequency;
            generator.Lacunarity = lacunarity;
            noise = generator;
            GeneratePreviewTex(generator);
        }
        void Perlin(){
            Perlin generator = new Perlin();
            generator.Seed = seed;
            generator.OctaveCount = octaveCount;
            generator.Persistence = persistence;
            generator.Frequency = frequency;
            generator.Lacunarity = lacunarity;
            noise = generator;
            GeneratePreviewTex(generator);
        }
        void Billow(){
            Billow generator = new Billow();
            generator.Seed = seed;
            generator.OctaveCount = octaveCount;
            generator.Persistence = persistence;
            generator.Frequency = frequency;
            generator.Lacunarity = lacunarity;
            noise = generator;
            GeneratePreviewTex(generator);  
        }

        void GeneratePreviewTex(ModuleBase _noise){
            // The 128×128 preview samples the same window as the full heightmap.
            Noise2D noiseMap = new Noise2D(128, 128, _noise);
            noiseMap.GeneratePlanar(
                    sampleOffsetX,
                    sampleOffsetX + sampleSizeX,
                    sampleOffsetY,
                    sampleOffsetY + sampleSizeY, 
                    true
                );
            previewTex = noiseMap.GetTexture(GradientPresets.Grayscale);
            previewImage.texture = previewTex;
        }

        public void ApplyHeights(){
            StartCoroutine(ApplyHeightsIE());
        }


        IEnumerator ApplyHeightsIE(){
            // Yielding one frame lets the progress window draw before the blocking sampling below.
            me.ShowProgressWindow(LocalizationManager.GetTranslation("Marsform/APPLYING"), true);
            yield return null;
            // Samples at the terrain's heightmap resolution from the module that Generate built
            // last.
            Noise2D heightMap = new Noise2D(terrain.terrainData.heightmapWidth, terrain.terrainData.heightmapHeight, noise);
            //sample map
            heightMap.GeneratePlanar(
                sampleOffsetX,
                sampleOffsetX + sampleSizeX,
                sampleOffsetY,
                sampleOffsetY + sampleSizeY,
                true
            );

            //get values as array
            float[,] heights = heightMap.GetNormalizedData(true, 0, 0);

            //apply falloff
            if (useFalloff){
                // Only the array dimensions are read, not the height values.
                falloffMap = GenerateFalloffMap(heights);
            }

            // The editor receives the same array reference before the loop, so the clamped,
            // falloff-scaled values below also appear in heightmapData.
            terrainEditor.heightmapData = heights;

            //clamp min and max and apply falloff
            for (int x = 0; x < heights.GetLength(0); x++){
                for (int y = 0; y < heights.GetLength(1); y++){

                    float v = heights[x, y];
                    //apply falloff map
                    if (useFalloff){
                        // The falloff is applied before the clamp, so areas it pulls below
                        // minRange rest at minRange.
                        v *= falloffMap[x,y];
                    }

                    v = Mathf.Clamp(v, minRange, maxRange);


                    heights[x, y] = v;
                }
            }

            terrain.terrainData.SetHeights(0, 0, heights);


            if (useLanderSaveZone){

                // Runs after SetHeights so the check sees the new surface.
                terrainEditor.CheckSaveZone();
            }
            

            me.HideProgressWindow();
        }

        /// <summary>
        /// The center is taken from the first dimension for both axes, and the distance is divided
        /// by that width and scaled by falloffStrength. Example: width 513 gives a center of 256.5;
        /// the corner (0,0) is ≈362.7 away, and with strength 1 that becomes ≈0.707, which is fed
        /// to islandProfile. The center itself gets 0.
        /// </summary>
        float[,] GenerateFalloffMap(float[,] _heights)
        {
            float[,] map = new float[_heights.GetLength(0), _heights.GetLength(1)];

            for (int i = 0; i < _heights.GetLength(0); i++)
            {
                for (int j = 0; j < _heights.GetLength(1); j++)
                {
                    float x = _heights.GetLength(0) * 0.5f;

                    float corX = (x - i) * (x - i);
                    float corZ = (x - j) * (x - j);

                    float val = Mathf.Sqrt(corX + corZ);

                    val = (val * falloffStrength) / _heights.GetLength(0);

                    map[i, j] = islandProfile.Evaluate(val);
                }
            }

            return map;
        }

        float Evaluate(float _val){
            float a = 3;
            float b = 2.2f;

            // S-shaped curve with 0 at 0 and 1 at 1. At 0.5 it gives 0.125 / (0.125 + 1.331) ≈
            // 0.086.
            return Mathf.Pow(_val, a) / (Mathf.Pow(_val, a) + Mathf.Pow(b - b * _val, a));
        }

        

    }
}
