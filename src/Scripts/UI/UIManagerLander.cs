/*
 * Opens and closes a radial lander panel by tweening its fill amount. While the panel is open it
 * polls every 0.2 s and enables or disables the reinforcement buttons by comparing credits with
 * the costs stored in the database. The static Instance property finds an existing component or
 * creates one on a new GameObject.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using CodeControl;

public class UIManagerLander : MonoBehaviour
{
    public static UIManagerLander instance;

    public UnityEngine.UI.Image landertree;
    public UIButton treeButton;
	public List<UIButton> treeButtons = new List<UIButton>();
    public Color colorDisabled;
    public Color colorEnabled;

	private float updateInterval = 0.2f;

	private float nextUpdate;
	private string[] dataID = new string[]     {
		"MAIN_1",
		"MAIN_2",
		"MAIN_3"
	};
	private Coroutine coroutine;
	private bool isOpen;
    private int mainBldLevel = 0;
	private DataGlobalBuildings.DataRow data;


    public static UIManagerLander Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(UIManagerLander)) as UIManagerLander;

                if (instance == null)
                {
                    instance = new GameObject("_UIManagerLander").AddComponent<UIManagerLander>();
                }
            }

            return instance;
        }
    }

    /// <summary>
    /// With _close false the panel toggles; with true it always closes. Both close paths fade the
    /// fill to 0, hide the image when the tween completes and stop the polling coroutine.
    /// </summary>
    public void LanderTree(bool _close)
    {
        // Killing the tagged tween first stops a pending close from hiding the image after it has
        // been reopened.
        DOTween.Kill("landertreeTween");

		if(_close == false)
		{
			if(isOpen == true)
			{
				isOpen = false;
				// SetUpdate(true) runs the tween on unscaled time, so it still animates when the
				// time scale is zero.
				landertree.DOFillAmount(0, 0.1f).SetUpdate(true).OnComplete(()=>{
            		Deactivate();
            	}).SetId("landertreeTween");
				if (this.coroutine != null) 
				{
					this.StopCoroutine (this.coroutine);
				}
			}else{
				isOpen = true;
				landertree.gameObject.SetActive(true);
				landertree.DOFillAmount(1, 0.2f).SetUpdate(true).SetDelay(0.1f).SetId("landertreeTween");
				// CheckButtons only loops while isOpen is true, so isOpen has to be set before the
				// coroutine starts.
				coroutine = StartCoroutine(CheckButtons());
            }
        }
		else
        {
			isOpen = false;
			landertree.DOFillAmount(0, 0.1f).SetUpdate(true).OnComplete(()=>{
            	Deactivate();
            }).SetId("landertreeTween");
			if (this.coroutine != null) 
			{
				this.StopCoroutine (this.coroutine);
			}
        }
    }

	private IEnumerator CheckButtons()
    {
		while(this.isOpen == true)
		{
			if(Time.time > this.nextUpdate)
			{
				this.nextUpdate = Time.time+this.updateInterval;

                for (int i = 0; i < 3; i++)
				{
                    // Only buttons up to mainBldLevel are refreshed; for example, level 1 updates
                    // buttons 0 and 1. treeButtons needs at least three entries.
                    if (this.mainBldLevel >= i)
                    {
                        // The cost key is suffixed with the index, for example
                        // _ReinforcementCosts_2 for the third button.
                        float _credits = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "LANDER", "_ReinforcementCosts_" + i);
                        if (_credits <= ResourcesManager.Instance.prop.credits)
                        {
                            this.treeButtons[i].SetActive();
                        }
                        else
                        {
                            this.treeButtons[i].SetDeactive();
                        }
                    }
				}
			}

			yield return null;
		}
    }

    private void Deactivate()
    {
        landertree.gameObject.SetActive(false);
    }
}
