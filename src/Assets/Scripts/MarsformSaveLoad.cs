/*
 * Saves and loads an editor project as indented JSON in a ".mform" file. It gathers terrain,
 * material and light presets, fog, spawners and crystals into a MarsformData and restores them
 * through the editors. Both directions run as CielaSpike coroutines started on a background
 * thread. Ninja.JumpToUnity moves back to the main thread before Unity objects are read or
 * changed, and JumpBack returns to the background. The progress window is hidden when either job
 * finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CielaSpike;

using Newtonsoft.Json;

namespace Marsform
{
    public class MarsformSaveLoad : MonoBehaviour
    {
        public MarsformTerrainEditor te;
        public MarsformSpawnerEditor se;
        public MarsformFogEditor fe;
        public MarsformEditorUI ui;

        /// <summary>
        /// Holds the project built by the last save or read by the last load.
        /// </summary>
        public MarsformData data;

        private string savePath;
        private string jsonString;

        public void SaveProject(string _path, string _projectName, string _description)
        {
            this.StartCoroutineAsync(SaveProjectIE(_path, _projectName, _description));
        }

        IEnumerator SaveProjectIE(string _path, string _projectName, string _description)
        {
            data = new MarsformData();
            AddGlobalData(_description);
            
            // Reading terrain heights touches Unity objects, so this step runs on the main thread.
            yield return Ninja.JumpToUnity;
            AddTerrainData();
            yield return Ninja.JumpBack;
            
            // Stores only the editor's selected preset values, so it stays on the background
            // thread.
            AddMaterialLightData();

            yield return Ninja.JumpToUnity;
            AddFogData();
            AddSpawnersData();
            AddCrystalData();
            yield return Ninja.JumpBack;

            // A project named "Crater" is written as "Crater.mform" inside _path.
            savePath = Path.Combine(_path, _projectName + ".mform");
            
            // Reference loops are skipped instead of making serialization throw.
            jsonString = JsonConvert.SerializeObject(data, Formatting.Indented,
                new JsonSerializerSettings {ReferenceLoopHandling = ReferenceLoopHandling.Ignore});
            
            // Replaces any existing file with the same name.
            File.WriteAllText(savePath, jsonString);
            
            yield return Ninja.JumpToUnity;
            ui.HideProgressWindow();
        }

        private void AddGlobalData(string _txt)
        {
            data.globalData = new MarsformData.GlobalData(_txt, DebugManager.Instance.version.ToString());
        }
        
        private void AddTerrainData()
        {
            int width = te.terrainData.heightmapWidth;
            int height = te.terrainData.heightmapHeight;
            float[,] heights = te.terrainData.GetHeights(0, 0, width, height);

            Vector3 _size = te.terrainData.size;

            data.terrainData = new MarsformData.TerrainData(_size, heights);
        }

        private void AddMaterialLightData()
        {
            data.materialLightData = new MarsformData.MaterialLightData(te.selectedMaterialPreset, te.selectedLightPreset);
        }
        
        private void AddFogData()
        {
            // Stores the fog texture array, the terrain size (LoadFogData adds 20 to its x), and
            // the color as r, g, b, a floats, the order LoadFogData reads them in.
            data.fogOfWarData = new MarsformData.FogOfWarData(fe.fog.fogOfWarTextureData, te.terrainData.size, new float[] {fe.fog.color.r, fe.fog.color.g, fe.fog.color.b, fe.fog.color.a});
        }
        
        private void AddSpawnersData()
        {
            data.spawnerData = new MarsformData.SpawnerData();

            for (int i = 0; i < se.spawners.Count; i++)
            {
                List<MarsformData.SpawnerData.Spawner.Waypoint> tmpWaypoints
                    = new List<MarsformData.SpawnerData.Spawner.Waypoint>();
                
                for (int j = 0; j < se.spawners[i].waypoints.Count; j++)
                {
                    tmpWaypoints.Add(new MarsformData.SpawnerData.Spawner.Waypoint(se.spawners[i].waypoints[j].go.transform.position, se.spawners[i].waypoints[j].radius));
                }

                data.spawnerData.spawners.Add(new MarsformData.SpawnerData.Spawner(se.spawners[i].go.transform.position, se.spawners[i].radius, tmpWaypoints));
            }

            // Stored as the radius times 10, truncated, so 2.35 becomes 23.
            data.spawnerData.gridSize = (int) (se.buildGird.radius * 10);
        }

        private void AddCrystalData()
        {
            data.crystalData = new MarsformData.CrystalData();
            for (int i = 0; i < se.crystals.Count; i++)
            {
                data.crystalData.crystals.Add(se.crystals[i].go.transform.position);
            }
        }

        public void LoadProject(string _path, string _projectName)
        {
            this.StartCoroutineAsync(LoadProjectIE(_path, _projectName));
        }

        IEnumerator LoadProjectIE(string _path, string _projectName)
        {
            // Uses the same file naming as SaveProject.
            string _path2 = Path.Combine(_path, _projectName + ".mform");
            
            using (StreamReader sr = new StreamReader(_path2))
            {
                string jsonString = sr.ReadToEnd();
                data = JsonConvert.DeserializeObject<MarsformData>(jsonString);
            }
           
            // Every loader changes scene objects, so they run on the main thread. They run in
            // order: terrain, fog, spawners, crystals.
            yield return Ninja.JumpToUnity;
            LoadTerrainData();
            LoadFogData();
            LoadSpawnerData();
            LoadCrystalData();
            
            fe.firstTime = true;
            
            // Waits one frame before hiding the progress window.
            yield return null;
            
            ui.HideProgressWindow();
        }

        private void LoadTerrainData()
        {
            te.LoadTerrain(data.terrainData, data.materialLightData);
        }

        private void LoadFogData()
        {
            fe.LoadFogData(data.fogOfWarData);
        }

        private void LoadSpawnerData()
        {
            se.LoadSpawners(data.spawnerData);
        }

        private void LoadCrystalData()
        {
            se.LoadCrystals(data.crystalData);
        }
    }
}
