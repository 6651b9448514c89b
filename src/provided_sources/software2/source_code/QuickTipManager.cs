using UnityEngine;
using TMPro;

public class QuickTipManager : MonoBehaviour
{
	public TextMeshProUGUI quickTipText;

	// Use this for initialization
	void Start ()
	{
		
	}
}
