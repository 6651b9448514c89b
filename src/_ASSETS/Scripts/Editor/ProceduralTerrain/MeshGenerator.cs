/*
 * Builds a flat grid mesh centered on the origin in XZ, skipping vertices by a level-of-detail
 * step. UVs run 0..1 across the grid, and each cell gets two triangles. MeshData holds the vertex,
 * UV and index arrays and turns them into a Unity Mesh.
 */
using UnityEngine;

public class MeshGenerator  {

	public static MeshData GenerateTerrainMesh(int width, int height, int levelOfDetail){
		//1. Place center at x = 0 and z = 0

		float topLeftX = (width - 1) / -2f;
		float topLeftZ = (height - 1) / 2f;

		// Step 1 for LOD 0, otherwise LOD*2. For width 241 and LOD 2 the step is 4, giving 240/4 +
		// 1 = 61 vertices per line. Every step from 1, 2, 4 … 12 divides 240, so the loop fills
		// the arrays exactly.
		int meshSimplificationIncrement = (levelOfDetail == 0) ? 1 : levelOfDetail * 2;
		int verticesPerLine = (width - 1) / meshSimplificationIncrement + 1;

		// Square grid; the vertex count per line is derived from width alone.
		MeshData meshData = new MeshData (verticesPerLine, verticesPerLine);
		int vertexIndex = 0;
		
		for(int y = 0; y < height; y+= meshSimplificationIncrement){
			for(int x = 0; x < width; x += meshSimplificationIncrement){
				meshData.vertices[vertexIndex] = new Vector3(topLeftX + x, 0, topLeftZ - y) ;
				meshData.uvs[vertexIndex] = new Vector2 (x / (float)width, y / (float)height);

				// The last row and column start no cell, because they have no neighbour to the
				// right or below.
				if(x < width -1 && y < height - 1){
					// Splits each cell along the diagonal from this vertex to the one below-right,
					// one line further on.
					meshData.AddTriangle (vertexIndex,vertexIndex + verticesPerLine + 1 ,vertexIndex + verticesPerLine);
					meshData.AddTriangle (vertexIndex + verticesPerLine + 1,vertexIndex ,vertexIndex + 1);
				}
				
				//move to other vertice
				vertexIndex++;
			}
		}

		//return finished MeshData
		return meshData;

	}



}

public class MeshData {
	public Vector3[] vertices;
	public int[] triangles;
	public Vector2[] uvs;

	int triangleIndex;

	public MeshData(int meshWidth, int meshHeight){
		vertices = new Vector3[meshWidth * meshHeight];
		uvs = new Vector2[meshWidth * meshHeight];
		// Six indices per cell, for (w-1)(h-1) cells.
		triangles = new int[(meshWidth - 1) * (meshHeight - 1) * 6];
	}

	public void AddTriangle(int a, int b, int c){
		triangles [triangleIndex] = a;
		triangles [triangleIndex + 1] = b;
		triangles [triangleIndex + 2] = c;
		// The index only grows, so AddTriangle fits at most 2(w-1)(h-1) calls.
		triangleIndex += 3;
	}

	public Mesh CreateMesh(){
		Mesh mesh = new Mesh ();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uvs;
		// Normals are rebuilt after the triangles are set so lighting matches the new indices.
		mesh.RecalculateNormals ();
		return mesh;
	}
}
