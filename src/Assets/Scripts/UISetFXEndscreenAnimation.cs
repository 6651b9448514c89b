/*
 * Each time the object is enabled, fires the Animator's victory or defeat trigger according to the
 * end screen's victory flag.
 */
using UnityEngine;

public class UISetFXEndscreenAnimation : MonoBehaviour 
{
    public Animator ac;
    public UIEndscreen endscreen;
    
    public void OnEnable()
    {
        if (endscreen.victory)
        {
            ac.SetTrigger("victory");
        }
        else
        {
            ac.SetTrigger("defeat");
        }
    }
}
