/*
 * On hover, shows the manager's projector five units above a linked world object; hides it on
 * exit; on click, records this level and raises the MISSION event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using calnelio.FlowReactor;

public class UILevelSelectButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{

	public MissionSelectScreen manager;
	public string levelID;
	public GameObject levelWorldPosition;

	public void OnPointerEnter(PointerEventData eventData)
    {
		Vector3 position = levelWorldPosition.transform.position;
		Vector3 newPos = new Vector3(position.x, levelWorldPosition.transform.position.y + 5, levelWorldPosition.transform.position.z);
		manager.ShowProjector(newPos);


		// Parenting after placement keeps the projector at that offset as the level object moves.
		manager.projector.transform.parent = levelWorldPosition.transform;
   }

	public void OnPointerExit(PointerEventData eventData)
    {
        manager.HideProjector();
   }

	public void OnPointerClick(PointerEventData eventData)
    {
		// Stored before raising the event, so the level ID is already set when it fires.
		manager.currentLevelID = levelID;


		FlowReactorEvents.DoEvent("MISSION");
	}
}
