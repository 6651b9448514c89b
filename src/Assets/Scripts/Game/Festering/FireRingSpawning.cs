/*
 * Creates a fire ring as a child of a building, at the center object's horizontal position and the
 * building's height, and gives the ring that building.
 */
using TMPro;
using UnityEngine;

public class FireRingSpawning : MonoBehaviour
{

    public Building building;
    public GameObject fireRing;

    public void Spawn()
    {
        GameObject gameObject = Instantiate(fireRing, new Vector3(building.prop.centerObject.transform.position.x, building.gameObject.transform.position.y, building.prop.centerObject.transform.position.z), Quaternion.identity);
        gameObject.transform.parent = building.gameObject.transform;
        gameObject.GetComponent<FireRing>().building = building;
    }
}
