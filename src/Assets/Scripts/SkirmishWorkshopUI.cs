/*
 * Drives a paged workshop item window. Opening it shows the window and queries items, and paging
 * changes currentPage and then queries again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SkirmishWorkshopUI : MonoBehaviour
{
    public MarsformSteamWorkshop steamworkshop;
    [Header("UI")]
    public CanvasGroup workshopWindow;
    public GameObject fetchingWindow;
    public GameObject btnNextPage;
    public GameObject btnPreviousPage;
    public Text pageTxt;
    public GameObject uiItem;
    public GameObject itemContainer;
    public int itemsPerPage;

    private List<GameObject> uiItems = new List<GameObject>();
    /// <summary>
    /// Pages are 1-based, and PreviousPage never lets the value drop below 1.
    /// </summary>
    private int currentPage = 1;
	
    public void OpenWorkshop()
    {
        workshopWindow.gameObject.SetActive(true);
        QueryItems();
    }

    public void QueryItems()
    {
    }

    public void NextPage()
    {

    }

    public void PreviousPage()
    {
        // Example: on page 2 it moves to page 1 and queries again; on page 1 nothing happens.
        if (currentPage - 1 > 0)
        {
            currentPage--;
            QueryItems();
        }

    }
    public void Download(ulong _id)
    {
    }
}
