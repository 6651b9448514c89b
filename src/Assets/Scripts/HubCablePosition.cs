/*
 * An empty marker component; Hub finds these under its model to place cable slots.
 */
using UnityEngine;

public class HubCablePosition : MonoBehaviour 
{
	
}
