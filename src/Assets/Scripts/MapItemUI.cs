using UnityEngine;

// One map of the Workshop browse list (MarsformSteamWorkshopUI.Unsubscribe names the entry to drop).
public class MapItemUI : MonoBehaviour
{
}
