/*
 * Builds a stack of terrain noise layers and sums their outputs into the terrain heightmap. Each
 * layer is a child GameObject with a noise component and a UI list entry with Select and Delete
 * buttons. Generate runs a coroutine that adds each layer's heights in stack order, writes the
 * running sum plus 0.5 into terrainEditor.heightmapData, and applies it to the terrain after every
 * layer. Rearrange keeps the stack in the same order as the reorderable UI list and renumbers the
 * labels. RemoveNode finds its entry through the UI element, not through an index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Marsform;

using UnityEngine.UI;
using UnityEngine.UI.Extensions.ColorPicker;
 
using UnityEngine.EventSystems;

using UnityEngine.UI.Extensions.ReorderableList;

public class MarsformNoiseGenerator : MonoBehaviour
{
    public MarsformTerrainEditor terrainEditor;
    public Terrain terrain;
    /// <summary>
    /// Accumulator, reallocated and zeroed on each Generate.
    /// </summary>
    float[,] heights;

    [Header("UI")] 
    public GameObject uiNode;
    public RectTransform nodeContent;
    
    [System.Serializable]
    public class TerrainNoiseStack
    {
        public GameObject node;
        public TerrainNoise noise;
        public Text uiText;
        public TerrainNoiseStack(GameObject _node, TerrainNoise _noise, Text _text)
        {
            node = _node;
            noise = _noise;
            uiText = _text;
        }
    }

    public List<TerrainNoiseStack> stack = new List<TerrainNoiseStack>();
    /// <summary>
    /// Starts at -1. It is incremented on add and decremented on remove, so it equals stack.Count -
    /// 1.
    /// </summary>
    private int nodeCount = -1;
    public int selectedNode = -1;

    public void AddPerlinNode()
    {
        GameObject node = new GameObject("node");

        TerrainPerlinNoise noisePerlin = node.AddComponent<TerrainPerlinNoise>();

        noisePerlin.low = -5;
        noisePerlin.high = 10;
        noisePerlin.scale = 20;
        
        // Captured before the increment, so _nodeCount + 1 is the new entry's index at creation
        // (an empty stack gives 0). That index stays fixed after later reorders or removals.
        int _nodeCount = nodeCount;

        node.transform.parent = transform;
        
        GameObject _inst = Instantiate(uiNode, Vector3.zero, Quaternion.identity);
        _inst.transform.SetParent(nodeContent, false);
        Text _text = _inst.GetComponentInChildren<Text>();
        // Labels are numbered from 1.
        _text.text = (stack.Count + 1).ToString() + ": Perlin noise";

        Button selectBtn = _inst.gameObject.transform.Find("Select").GetComponent<Button>();
        selectBtn.onClick.AddListener(() => SelectNode(_nodeCount + 1));
        Button deleteBtn = _inst.gameObject.transform.Find("Delete").GetComponent<Button>();
        // The index passed here is replaced inside RemoveNode by a lookup through _inst.
        deleteBtn.onClick.AddListener(() => RemoveNode(_nodeCount + 1, _inst));

        stack.Add(new TerrainNoiseStack(node, noisePerlin, _text));

        nodeCount++;

        selectedNode = nodeCount;
    }

    public void AddRidgedNode()
    {
        GameObject node = new GameObject("node");

        TerrainRidgedNoise noiseRidged = node.AddComponent<TerrainRidgedNoise>();

        node.transform.parent = transform;

        noiseRidged.low = -5;
        noiseRidged.high = 10;
        noiseRidged.scale = 5;
        
        GameObject _inst = Instantiate(uiNode, Vector3.zero, Quaternion.identity);
        _inst.transform.SetParent(nodeContent, false);
        Text _text = _inst.GetComponentInChildren<Text>();
        _text.text = (stack.Count + 1).ToString() + ": Ridged noise";

        int _nodeCount = nodeCount;
        Button selectBtn = _inst.gameObject.transform.Find("Select").GetComponent<Button>();
        selectBtn.onClick.AddListener(() => SelectNode(_nodeCount + 1));
        Button deleteBtn = _inst.gameObject.transform.Find("Delete").GetComponent<Button>();
        deleteBtn.onClick.AddListener(() => RemoveNode(_nodeCount + 1, _inst));
        
        stack.Add(new TerrainNoiseStack(node, noiseRidged, _text));

        nodeCount++;
        
        // Gives the same value as nodeCount after the increment.
        selectedNode = stack.Count - 1;
    }

    public void AddTerraceNode()
    {
    }

    public void Generate()
    {
        StartCoroutine(GenerateIE());
    }

    IEnumerator GenerateIE()
    {
        // Sized to the heightmap resolution; every cell starts at 0.
        heights = new float[terrain.terrainData.heightmapWidth, terrain.terrainData.heightmapHeight];

        for (int k = 0; k < stack.Count; k++)
        {
            // Reads the component from the node rather than stack[k].noise, so each layer's node
            // must carry a TerrainNoise.
            TerrainNoise _noise = stack[k].node.GetComponent<TerrainNoise>();
            float[,] _heights = _noise.Generate(terrain);

            for (int i = 0; i < terrain.terrainData.heightmapWidth; i++)
            {
                for (int j = 0; j < terrain.terrainData.heightmapHeight; j++)
                {
                    heights[i, j] += _heights[i, j];
                    // Heights are offset by 0.5, so a layer sum of -0.2 is written as 0.3.
                    terrainEditor.heightmapData[i, j] = heights[i, j] + 0.5f;
                }   
            }   
            terrain.terrainData.SetHeights(0,0 , terrainEditor.heightmapData);
            // Waits one frame per layer, so the terrain updates after each layer in turn.
            yield return null;
            
        }
    }

    /// <summary>
    /// Moves the entry from FromIndex to ToIndex, then renumbers the labels. Only Perlin and Ridged
    /// entries get new text.
    /// </summary>
    public void Rearrange(ReorderableListEventStruct _args)
    {
        TerrainNoiseStack _stack = stack[_args.FromIndex];

        stack.RemoveAt(_args.FromIndex);
        stack.Insert(_args.ToIndex, _stack);

        for (int i = 0; i < stack.Count; i++)
        {
            if (stack[i].noise.GetType() == typeof(TerrainPerlinNoise))
            {
                stack[i].uiText.text = (i + 1).ToString() + ": Perlin noise";    
            }
            else if (stack[i].noise.GetType() == typeof(TerrainRidgedNoise))
            {
                stack[i].uiText.text = (i + 1).ToString() + ": Ridged noise";
            }
        }
    }

    public void SelectNode(int _index)
    {
        Debug.Log("select: " + _index);
        selectedNode = _index;
    } 
    
    public void RemoveNode(int _index, GameObject _uiElement)
    {
        // Finds the entry whose label is inside the given UI element. If none matches, FindIndex
        // returns -1 and the indexing below throws.
        _index = stack.FindIndex(s => s.uiText.transform.IsChildOf(_uiElement.transform));
        Debug.Log("delete " + _index);
        Destroy(stack[_index].node);
        stack.RemoveAt(_index);
        // Keeps nodeCount equal to stack.Count - 1.
        nodeCount--;
        Destroy(_uiElement); 
    }
}
