/*
 * Stores procedural terrain texture sets as a component. Each set carries a `pathCount` and a list
 * of texture groups. A group bundles a mask texture, a spawn-point texture and a fog texture.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataProceduralTerrain : MonoBehaviour {

    public List<ProceduralTerrainTextures> proceduralTerrainTextures = new List<ProceduralTerrainTextures>();
    
	[System.Serializable]
	public class ProceduralTerrainTextures
	{
		public int pathCount;
		public List<TextureGroup> textures = new List<TextureGroup>();
        /// <summary>
        /// Assigns the list again, which gives the same result as the field initializer.
        /// </summary>
        public ProceduralTerrainTextures()
        {
            textures = new List<TextureGroup>();
        }

		[System.Serializable]
		public class TextureGroup
		{
			public Texture2D maskTexture;
			public Texture2D spawnpointTexture;
			public Texture2D fowTexture;
            /// <summary>
            /// Takes all three textures at once, and assigns them in order.
            /// </summary>
            public TextureGroup(Texture2D _maskTexture,Texture2D _spawnpointTexture,Texture2D _fowTexture)
			{
				maskTexture = _maskTexture;
				spawnpointTexture = _spawnpointTexture;
				fowTexture = _fowTexture;
			}
		}
	}

}
