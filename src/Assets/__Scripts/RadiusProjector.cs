using UnityEngine;

public class RadiusProjector : MonoBehaviour {
    public LayerMask layerMask;
    public SkinnedMeshRenderer meshRenderer;
    public Mesh mesh;

    public void Start () {
        mesh = Instantiate(meshRenderer.sharedMesh);
        meshRenderer.sharedMesh = mesh;
    }

    private void Update () {
        Vector3[] vertices = mesh.vertices;
        Vector3[] normals = mesh.normals;

        for (int i = 0; i < vertices.Length; i++) {
            Vector3 rayPos = new Vector3(vertices[i].x, vertices[i].y + 100.0f, vertices[i].z);
            RaycastHit hit;

            if (Physics.Raycast(rayPos, -Vector3.up, out hit, 1000.0f, layerMask)) {
                Vector3 newVertex = new Vector3(hit.point.x, (hit.point.y) + 0.2f, hit.point.z);

                vertices[i] = newVertex;
            }
        }
        mesh.vertices = vertices;
    }
}
