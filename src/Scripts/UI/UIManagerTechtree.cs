/*
 * Sets each tech tree button to locked, frozen, deactive or active. The state comes from
 * TechManager2 unlock and research state, database availability, credits and whether the tech
 * centre has crew. In the not-researching cases it also switches the ring menu's info between
 * active and deactive. Two lookups return an entry's sprites by id. The static Instance property
 * finds an existing component or creates one.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using CodeControl;

public class UIManagerTechtree : MonoBehaviour
{
    public static UIManagerTechtree instance;

	public RingMenu ringMenuTechtree;

    public UnityEngine.UI.Image techtree;
	public List<TechtreeButtons> treeButtons = new List<TechtreeButtons>();

	private bool isOpen;
    private bool rocketDeactive;
    private Color colorNormal = new Color(1, 1, 1, 0.74509803921568627450980392156863f);
	private Color colorDisabled = new Color(1, 1, 1, 0.31372549019607843137254901960784f);

    public static UIManagerTechtree Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(UIManagerTechtree)) as UIManagerTechtree;

                if (instance == null)
                {
                    instance = new GameObject("_UIManagerTechtree").AddComponent<UIManagerTechtree>();
                }
            }

            return instance;
        }
    }

    /// <summary>
    /// Links a tree button to two sprites, the tech id used as the database row, and the table that
    /// holds its research cost.
    /// </summary>
    [System.Serializable]
	public class TechtreeButtons
	{
		public UIButton button;
		public Sprite icon;
		public Sprite icon2;
        public string id;
        public string dbSystemID;
    }

	/// <summary>
	/// Checks run in order. A tech not yet unlocked is locked, and a researched one is frozen.
	/// While any research runs, the running tech is frozen and the others are deactive or locked by
	/// _TechAvailable. With no research running, _TechAvailable first decides whether a button is
	/// locked; then credits compared with _ResearchCosts, and tech centre crew, decide between
	/// active and deactive.
	/// </summary>
	public void CheckAvailability()
    {
        for (int i = 0; i < this.treeButtons.Count; i++)
        {
            if (TechManager2.Instance.isUnlocked(this.treeButtons[i].id) == true)
            {
                if (TechManager2.Instance.isResearched(this.treeButtons[i].id) == true)
                {
                    this.treeButtons[i].button.SetFreezed();
                }
                else
                {
                    // isResearching belongs to TechManager2 as a whole, so one running project
                    // keeps every other unlocked, unresearched button deactive or locked, even
                    // ones that are affordable.
                    if (TechManager2.Instance.isResearching == true)
                    {
                        if (TechManager2.Instance.currentResearchID == this.treeButtons[i].id)
                        {
                            this.treeButtons[i].button.SetFreezed();
                        }
                        else
                        {
                            // check if active
                            float _isActive = DBSystemManager.Instance.ReturnFloatValue("DBTechAvailability", this.treeButtons[i].id, "_TechAvailable");
                            if (_isActive == 1)
                            {
                                this.treeButtons[i].button.SetDeactive();
                            }
                            else
                            {
                                this.treeButtons[i].button.SetLocked();
                            }
                        }
                    }
                    else
                    {
                        // The cost is read from _ResearchCosts in the entry's own table; the
                        // superweapon panel reads _ResearchPrice instead.
                        float _credits = DBSystemManager.Instance.ReturnFloatValue(this.treeButtons[i].dbSystemID, this.treeButtons[i].id, "_ResearchCosts");

                        if (ResourcesManager.Instance.prop.credits >= _credits)
                        {
                            // check if active
                            float _isActive = DBSystemManager.Instance.ReturnFloatValue("DBTechAvailability", this.treeButtons[i].id, "_TechAvailable");

                            // Affordable and available: for example, credits 300 against a cost of
                            // 250 reach this branch, and the crew check below picks the final
                            // state.
                            if (_isActive == 1)
                            {
                                // Without a tech centre building this button keeps whatever state
                                // it had before. With one, zero crew gives deactive and any crew
                                // gives active.
                                if (TechManager2.Instance.techcenterBuilding != null)
                                {
                                    if (TechManager2.Instance.techcenterBuilding.currentCrewCount == 0)
                                    {
                                        this.treeButtons[i].button.SetDeactive();
                                        // The ring info is set inside the loop, so the last button
                                        // that reaches one of these calls decides what the ring
                                        // shows.
                                        ringMenuTechtree.SetRingInfoDeactive();
                                    }
                                    else
                                    {
                                        this.treeButtons[i].button.SetActive();
                                        ringMenuTechtree.SetRingInfoActive();
                                    }
                                }
                            }
                            else
                            {
                                this.treeButtons[i].button.SetLocked();
                            }
                        }
                        else
                        {
                            // check if active
                            float _isActive = DBSystemManager.Instance.ReturnFloatValue("DBTechAvailability", this.treeButtons[i].id, "_TechAvailable");

                            // Short of credits but available: the button is deactive and the ring
                            // info is turned off; unavailable techs are locked as elsewhere.
                            if (_isActive == 1)
                            {
                                if (TechManager2.Instance.isResearched(this.treeButtons[i].id) == false)
                                {
                                    this.treeButtons[i].button.SetDeactive();
                                    ringMenuTechtree.SetRingInfoDeactive();
                                }
                            }
                            else
                            {
                                this.treeButtons[i].button.SetLocked();
                            }
                        }
                    }
                }
            }
            else
            {
                this.treeButtons[i].button.SetLocked();
            }
        }
    }

    /// <summary>
    /// Linear scan that returns the first entry whose id matches, or null when none does.
    /// </summary>
    public Sprite GetCurrentIcon(string _id)
    {
        for (int i = 0; i < this.treeButtons.Count; i++)
        {
            if (this.treeButtons[i].id == _id)
            {
                return this.treeButtons[i].icon;
            }
        }
        return null;
    }

    /// <summary>
    /// Same lookup as GetCurrentIcon, but returns the second sprite.
    /// </summary>
    public Sprite GetCurrentIcon2(string _id)
    {
        for (int i = 0; i < this.treeButtons.Count; i++)
        {
            if (this.treeButtons[i].id == _id)
            {
                return this.treeButtons[i].icon2;
            }
        }
        return null;
    }
}
