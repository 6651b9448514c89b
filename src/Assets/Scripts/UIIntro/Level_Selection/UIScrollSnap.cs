/*
 * Snaps a horizontal list of level-selection items to a centre marker. Each frame it finds the
 * item closest to the marker and, unless the user is dragging, eases the content panel so that
 * item lines up. The direction of the last drag shifts the marker by sensitivity, which biases
 * which item counts as closest. GoToItem and GoToItemStatic let other code choose an item, either
 * animated or instantly.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class UIScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public List<RectTransform> items = new List<RectTransform>();
    public RectTransform contentPanel;
    public int itemCount;
    public RectTransform center;
    /// <summary>
    /// Horizontal distance from each item to the marker. It is sized in Start and SetNewItems and
    /// must match the item count.
    /// </summary>
    private float[] distance;
    private float minDistance;
    private bool dragging = false;
    /// <summary>
    /// Spacing taken from the first two items and truncated to an int; it stays 0 when there are
    /// fewer than two items.
    /// </summary>
    private int itemDistance;
    public float speed = 10;
    private Vector3 pressPosition;
    private Vector3 releasePosition;
    private bool leftToRight;
    private Vector2 originalCenterPos;
    private int oldItemCount;
    /// <summary>
    /// While true, the closest-item search is skipped so a GoToItem target is kept until LerpToItem
    /// arrives.
    /// </summary>
    private bool overrideDrag = false;
    public UIGradientFX badgeFXCommander;
    public UIGradientFX badgeFXSpecialist;
    public UIGradientFX badgeFXHero;
    public UIBtnDifficultySelect btnNextDifficulty;
    public UIBtnDifficultySelect btnPreviousDifficulty;
    private int lastItem = -1;
    public float sensitivity = 100;
    public bool showNavigationButtons = true;
    public bool changeDifficulty = true;

    void Start()
    {
        int itemsLength = items.Count;
        distance = new float[itemsLength];

        if(items.Count > 1)
            itemDistance = (int)Mathf.Abs(items[1].anchoredPosition.x - items[0].anchoredPosition.x);
        
        originalCenterPos = center.anchoredPosition;
    }

    void Update()
    {
        if(items.Count == 0)
            return;

        // After a drag, the marker is offset by sensitivity (100 by default) toward one side,
        // which favours items on that side.
        if(leftToRight)
        {
            center.anchoredPosition = new Vector2(originalCenterPos.x - sensitivity,originalCenterPos.y);
        }
        else
        {
            center.anchoredPosition = new Vector2(originalCenterPos.x + sensitivity,originalCenterPos.y);
        }

        for (int i = 0; i < items.Count; i++)
        {
            if (i > items.Count)
                return;

            distance[i] = Mathf.Abs(center.transform.position.x - items[i].transform.position.x);
        }

        if (!overrideDrag)
        {
            // On equal distances the higher index wins, because the loop keeps overwriting
            // itemCount.
            minDistance = Mathf.Min(distance);
            for (int a = 0; a < items.Count; a++)
            {
                if (minDistance == distance[a])
                {
                    itemCount = a;
                }
            }
        }

        if (!dragging)
        {
            // Target x is -itemCount × itemDistance; for example, item 2 with a spacing of 300
            // gives -600.
            LerpToItem(itemCount*-itemDistance);
        }   
    }

    void LerpToItem(int _pos)
    {
        Vector2 newPosition;
        float newX = contentPanel.anchoredPosition.x;
        // Each frame moves deltaTime × speed of the remaining gap, about 0.16 at 60 fps with speed
        // 10, so motion slows as it nears the target.
        newX = Mathf.Lerp(contentPanel.anchoredPosition.x, _pos, Time.deltaTime * speed);

        newPosition = new Vector2(newX, contentPanel.anchoredPosition.y);
        contentPanel.anchoredPosition = newPosition;

        // Being within 0.1 of the target counts as arrived and releases overrideDrag.
        if(contentPanel.anchoredPosition.x < _pos + 0.1f && contentPanel.anchoredPosition.x > _pos - 0.1f)
        {
            if(lastItem != itemCount)
            {
                lastItem = itemCount;
            }
            overrideDrag = false;
        }
    }

    /// <summary>
    /// Copies the list and resizes distance and spacing together, keeping Update's indexing
    /// consistent with the new items.
    /// </summary>
    public void SetNewItems(List<RectTransform> _items)
    {
        items = new List<RectTransform>();
        int itemsLength = _items.Count;
        distance = new float[itemsLength];

        if(_items.Count > 1)
            itemDistance = (int)Mathf.Abs(_items[1].anchoredPosition.x - _items[0].anchoredPosition.x);

        for(int i = 0; i < _items.Count; ++i)
        {
            items.Add(_items[i]);
        }
    }

    public void GoToItem(int _itemNr)
    {
        overrideDrag = true;
        itemCount = _itemNr;
        // _itemNr must be a valid index into distance.
        minDistance = distance[_itemNr];
    }

    public void GoToItemStatic(int _itemNr)
    {
        itemCount = _itemNr;
        minDistance = distance[_itemNr];
        // Moves the panel instantly, without easing.
        contentPanel.anchoredPosition = new Vector2(itemCount*-itemDistance,contentPanel.anchoredPosition.y);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        pressPosition = eventData.pressPosition;
        dragging = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Get the position where the user ended the drag
        releasePosition = eventData.position;

        // A release to the right of the press point means a left-to-right drag.
        if((pressPosition - releasePosition).x < 0)
        {
            leftToRight = true;
        }
        else
        {
            leftToRight = false;

            int nextItem = itemCount + 1;
            Profile.Levels lvl = ProfileManager.Instance.GetLevelInformation(LevelName.Instance.levelID);
        }

        dragging = false;
    }
}
