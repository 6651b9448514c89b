/*
 * Finds the open boundary edges of the mesh on meshFilter and marks the vertices that lie on them
 * with vertex colours. Start runs as a coroutine over two frames. First it splits each triangle
 * into three canonically ordered edges and keeps the edges that no other entry matches, because a
 * side shared by two triangles is interior. It then flattens the kept edges into a point list and
 * writes one colour per mesh vertex: red where the vertex matches a border point, transparent
 * black otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GridProjectionBorderSystem : MonoBehaviour
{

    // PUBLIC

    public MeshFilter meshFilter;

    /// <summary>
    /// Three entries per triangle, with endpoints ordered by Edge so that a side shared by two
    /// triangles produces equal v1/v2 pairs.
    /// </summary>
    public List<Edge> edges;
    /// <summary>
    /// Edges from the list above that have no duplicate, meaning they belong to exactly one
    /// triangle.
    /// </summary>
    public List<Edge> borderEdges;

    private IEnumerator Start()
    {
        Mesh _mesh = meshFilter.mesh;
        edges = new List<Edge>();
        borderEdges = new List<Edge>();
        for(int i = 0; i < _mesh.triangles.Length; i += 3)
        {
            Vector3 _p1 = _mesh.vertices[_mesh.triangles[i]];
            Vector3 _p2 = _mesh.vertices[_mesh.triangles[i + 1]];
            Vector3 _p3 = _mesh.vertices[_mesh.triangles[i + 2]];
            edges.Add(new Edge(_p1, _p2));
            edges.Add(new Edge(_p1, _p3));
            edges.Add(new Edge(_p2, _p3));
        }
        Debug.Log("00 " + Time.time);

        Debug.Log(edges.Count);
        bool _isDuplicate = false;
        // Quadratic pairwise scan. If two triangles share side AB, each adds (A,B), so both copies
        // find each other and neither becomes a border edge.
        for(int i = 0; i < edges.Count; i++)
        {
            for(int j = 0; j < edges.Count; j++)
            {
                if(edges[i].v1 == edges[j].v1 && edges[i].v2 == edges[j].v2 && i != j)
                {
                    _isDuplicate = true;
                    break;
                }
            }
            if(!_isDuplicate)
            {
                borderEdges.Add(edges[i]);
            }
            _isDuplicate = false;
        }
        // Splits the work so the edge search and the colouring run in different frames.
        yield return null;
        Debug.Log("AA " + Time.time);

        Debug.Log(borderEdges.Count);
        List<Vector3> _v = new List<Vector3>();
        for(int i = 0; i < borderEdges.Count; i++)
        {
            if(i == 0)
            {
                _v.Add(borderEdges[i].v1);
                _v.Add(borderEdges[i].v2);
            } 
            else
            {
                _v.Add(borderEdges[i].v1);
                _v.Add(borderEdges[i].v2);
            }
        }
        Debug.Log("BB " + Time.time);

        Color[] colors = new Color[_mesh.vertices.Length];
        bool _ok = false;
        Debug.Log("CC " + Time.time);

        // Each vertex is compared against every border point, so the cost grows with vertex count
        // times twice the border edge count.
        for(int i = 0; i < _mesh.vertices.Length; i++)
        {
            for(int j = 0; j < _v.Count; j++)
            {
                if(_mesh.vertices[i] == _v[j] && i != j)
                {
                    _ok = true;
                    break;
                }
            }
            if(_ok)
            {
                colors[i] = Color.red;
                _ok = false;
            }
            else
            {
                colors[i] = new Color(0, 0, 0, 0);
            }
        }
        Debug.Log("DD " + Time.time);

        _mesh.colors = colors;
        yield return null;
    }

    [System.Serializable]
    public class Edge
    {
        public Vector3 v1;
        public Vector3 v2;
        /// <summary>
        /// Orders the endpoints lexicographically by x, then y, then z, so (a,b) and (b,a) store
        /// the same pair. For example, (1,0,0) and (0,5,0) give v1=(0,5,0) and v2=(1,0,0).
        /// </summary>
        public Edge(Vector3 _v1, Vector3 _v2)
        {
            if(_v1.x < _v2.x || (_v1.x == _v2.x && (_v1.y < _v2.y || (_v1.y == _v2.y && _v1.z <= _v2.z))))
            {
                v1 = _v1;
                v2 = _v2;
            } 
            else
            {
                v1 = _v2;
                v2 = _v1;
            }
        }
    }

}
