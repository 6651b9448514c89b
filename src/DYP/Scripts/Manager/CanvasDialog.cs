using UnityEngine;
using UnityEngine.UI;

// The dialog canvas (tagged "canvasDialog"): Tobin's and Sasha's transmission windows with portrait, hologram and text,
// and the "skip" hint. The Dialog node fades and fills them.
public class CanvasDialog : MonoBehaviour
{
	public CanvasGroup tobinDialog;
	public CanvasGroup sashaDialog;
	public Image imgTobin;
	public Image imgTobinHolo;
	public Image imgSasha;
	public Image imgSashaHolo;
	public Text tobinText;
	public Text sashaText;
	public GameObject skipTxt;
}
