/*
 * Drapes a skinned mesh over the ground each frame. Every vertex is cast straight down from 100
 * units above onto colliders in the layer mask, then placed 0.2 units above the hit point.
 */
using UnityEngine;

public class RadiusProjector : MonoBehaviour {
    public LayerMask layerMask;
    public SkinnedMeshRenderer meshRenderer;
    public Mesh mesh;

    public void Start () {
        // Edits go to a private copy, so the shared mesh asset is left unchanged.
        mesh = Instantiate(meshRenderer.sharedMesh);
        meshRenderer.sharedMesh = mesh;
    }

    private void Update () {
        Vector3[] vertices = mesh.vertices;
        Vector3[] normals = mesh.normals;

        for (int i = 0; i < vertices.Length; i++) {
            Vector3 worldVertex = meshRenderer.transform.TransformPoint(vertices[i]);
            Vector3 rayPos = new Vector3(worldVertex.x, worldVertex.y + 100.0f, worldVertex.z);
            RaycastHit hit;

            if (Physics.Raycast(rayPos, -Vector3.up, out hit, 1000.0f, layerMask)) {
                Vector3 newVertex = new Vector3(hit.point.x, (hit.point.y) + 0.2f, hit.point.z);

                // A vertex whose ray hits nothing keeps its position from the previous frame.
                vertices[i] = meshRenderer.transform.InverseTransformPoint(newVertex);
            }
        }
        mesh.vertices = vertices;
    }
}
