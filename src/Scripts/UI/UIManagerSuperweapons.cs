/*
 * Drives the superweapon tech tree buttons. It sets each button's state from database
 * availability, the player's credits and research status, and it looks up each button's icons by
 * ID. One shared instance is found in the scene on first access, or created on a new GameObject if
 * none exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIManagerSuperweapons : MonoBehaviour
{
    public static UIManagerSuperweapons instance;

    public UnityEngine.UI.Image techtree;
	public List<TechtreeButtons> treeButtons = new List<TechtreeButtons>();
    private bool isOpen;

    public static UIManagerSuperweapons Instance
    {
        get
        {
            // Unity's null check also treats a destroyed instance as null, so a destroyed instance
            // is looked up again.
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(UIManagerSuperweapons)) as UIManagerSuperweapons;

                if (instance == null)
                {
                    instance = new GameObject("_UIManagerSuperweapon").AddComponent<UIManagerSuperweapons>();
                }
            }

            return instance;
        }
    }

    /// <summary>
    /// Serializable so that button entries can be filled in the Inspector; id keys both the
    /// availability row and the research price row.
    /// </summary>
    [System.Serializable]
	public class TechtreeButtons
	{
		public UIButton button;
        public Sprite icon;
        public Sprite iconReady;
        public string id;
        public string dbSystemID;
    }

    public void CheckAvailability()
    {
        // Precedence for each button: unavailable gives Locked. Otherwise, researched or in
        // research gives Freezed whatever the credits. Otherwise, credits at or above the price
        // give Active, and credits below it give Deactive.
        for (int i = 0; i < this.treeButtons.Count; i++)
        {
            float _isAvailable = DBSystemManager.Instance.ReturnFloatValue("DBTechAvailability", this.treeButtons[i].id, "_TechAvailable");

            if (_isAvailable == 1)
            {
                // The price table is chosen per button by dbSystemID; for example, a price of 500
                // with 500 credits passes the >= check.
                float _credits = DBSystemManager.Instance.ReturnFloatValue(this.treeButtons[i].dbSystemID, this.treeButtons[i].id, "_ResearchPrice");

                if (ResourcesManager.Instance.prop.credits >= _credits)
                {
                    if (SuperweaponManager.Instance.isResearched(this.treeButtons[i].id) == true || SuperweaponManager.Instance.IsResearching(this.treeButtons[i].id) == true)
                    {
                        this.treeButtons[i].button.SetFreezed();
                    }
                    else
                    {
                        this.treeButtons[i].button.SetActive();
                    }
                }
                else
                {
                    if (SuperweaponManager.Instance.isResearched(this.treeButtons[i].id) == true || SuperweaponManager.Instance.IsResearching(this.treeButtons[i].id) == true)
                    {
                        this.treeButtons[i].button.SetFreezed();
                    }
                    else
                    {
                        this.treeButtons[i].button.SetDeactive();
                    }
                }
            }
            else
            {
                this.treeButtons[i].button.SetLocked();
            }
        }
    }

    public Sprite GetCurrentIcon(string _id)
    {
        // Returns the first entry whose id matches, so any later duplicates are never reached;
        // returns null when nothing matches.
        for (int i = 0; i < this.treeButtons.Count; i++)
        {
            if (this.treeButtons[i].id == _id)
            {
                return this.treeButtons[i].icon;
            }
        }
        return null;
    }

    public Sprite GetReadyIcon(string _id)
    {
        for (int i = 0; i < this.treeButtons.Count; i++)
        {
            if (this.treeButtons[i].id == _id)
            {
                return this.treeButtons[i].iconReady;
            }
        }
        return null;
    }
}
