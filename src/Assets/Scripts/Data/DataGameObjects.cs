/*
 * Exposes a reference to a DataGameObjectsPool asset to components in the scene.
 */
using UnityEngine;

public class DataGameObjects : MonoBehaviour
{
    public DataGameObjectsPool pool;
}
