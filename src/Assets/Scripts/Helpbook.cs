/*
 * Shows a help panel made of tutorials, each with a list of entries, and switches between them.
 * Goto resolves an id first as a tutorial ID, then as any entry's textID, and otherwise falls back
 * to the first tutorial. For the chosen entry it sets the localized text, plays a video named from
 * the tutorial ID and the 1-based entry number, shows one entry button per entry and highlights
 * the active tab by color and font size. currentSelectedEntry holds the chosen tutorial's index,
 * and GotoSub reads it to pick the entry. Close hides the panel and hands control back either
 * through a BACK event or through UIManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class Helpbook : MonoBehaviour {

	/// <summary>
	/// Tab background colors: colGreen marks the selected tab and colBlack marks the others.
	/// </summary>
	private Color colBlack = new Color(0,0,0,0.8627451f);
	private Color colGreen = new Color(0.2352941f,0.2745098f,0.2745098f,1);
	
	[System.Serializable]
	public class Entry {
		public string textID;
	}

	[System.Serializable]
	public class Tutorial {
		public string ID;
		public Text txtButton;
		public HelpbookNavigationButton buttonScript;
		/// <summary>
		/// Goto only sets the entry buttons for counts of 1 to 3, and GotoSub only restyles tabs
		/// for indices 0 to 2; any other count or index leaves the buttons and tabs as they were.
		/// </summary>
		public List<Entry> entries = new List<Entry>();
	}
	public List<Tutorial> tutorials = new List<Tutorial>();

	[Header ("UI")]
	public TextMeshProUGUI contentText;
	public UniversalMediaPlayer ump;
	public RawImage contentImage;
	public GameObject btnEntry1;
	public GameObject btnEntry2;
	public GameObject btnEntry3;
	/// <summary>
	/// Holds an index into tutorials, not into entries; GotoSub uses it to find the entry to show.
	/// </summary>
	public int currentSelectedEntry;

	public Image btnTab1;
	public Image btnTab2;
	public Image btnTab3;
	public Text txtTab1;
	public Text txtTab2;
	public Text txtTab3;

	public HelpbookNavLineIndicators linesScript;
	public RectTransform lines;

	/// <summary>
	/// In the scene "02_missionScene" the flow is told to go BACK; anywhere else UIManager clears
	/// its helpbook flag, resumes the game, shows the main canvas again and turns off the camera
	/// blur.
	/// </summary>
	public void Close() {
		gameObject.SetActive(false);

		if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "02_missionScene") {
			FlowReactorEvents.DoEvent("BACK");
		} else {
			UIManager.Instance.isHelpbookOpen = false;
			UIManager.Instance.ResumeGame();
			UIManager.Instance.mainCanvas.enabled = true;
			UIManager.Instance.cameraBlur.enabled = false;
		}
	}

	public void Goto(string _id) {
		bool hasFound = false;
		for(int i = 0; i < tutorials.Count; i++) {
			if (tutorials[i].ID == _id) {
				// The localization key is "Helpbook/" followed by the entry's textID, and the
				// first entry's video is "<ID>-1".
				contentText.text = I2.Loc.LocalizationManager.GetTranslation("Helpbook/" + tutorials[i].entries[0].textID, true);
				LoadVideo(tutorials[i].ID + "-" + 1);
				currentSelectedEntry = i;
				switch (tutorials[i].entries.Count) {
					case 1:
						btnEntry1.SetActive(true);
						btnEntry2.SetActive(false);
						btnEntry3.SetActive(false);
						break;
					case 2:
						btnEntry1.SetActive(true);
						btnEntry2.SetActive(true);
						btnEntry3.SetActive(false);
						break;
					case 3:
						btnEntry1.SetActive(true);
						btnEntry2.SetActive(true);
						btnEntry3.SetActive(true);
						break;
				}

				btnTab1.color = colGreen;
				btnTab2.color = colBlack;
				btnTab3.color = colBlack;

				txtTab1.fontSize = 36;
				txtTab2.fontSize = 24;
				txtTab3.fontSize = 24;
				// The navigation marker is only updated after SetNavigation's short realtime
				// delay, not in this call.
				StartCoroutine(SetNavigation(i));
				hasFound = true;
				break;
			}
		}

		// Example: if _id is the textID of the second entry of tutorials[2], this pass sets
		// currentSelectedEntry to 2 and then calls GotoSub(1), which loads video "<ID>-2" and
		// highlights tab 2; currentSelectedEntry must be set before GotoSub, because GotoSub reads
		// it.
		if (!hasFound) {
			for(int i = 0; i < tutorials.Count; i++) {
				for (int j = 0; j < tutorials[i].entries.Count; j++) {
					if (tutorials[i].entries[j].textID == _id) {
						currentSelectedEntry = i;
						GotoSub(j);
						hasFound = true;
						StartCoroutine(SetNavigation(i));
						break;
					}
				}
				if (hasFound) {
					break;
				}
			}
		}

		// The fallback needs tutorials to hold at least one tutorial with at least one entry;
		// otherwise the indexing throws.
		if (!hasFound) {
			contentText.text = I2.Loc.LocalizationManager.GetTranslation("Helpbook/" + tutorials[0].entries[0].textID, true);
			LoadVideo(tutorials[0].ID + "-" + 1);
			currentSelectedEntry = 0;
			btnEntry1.SetActive(true);
			btnEntry2.SetActive(false);
			btnEntry3.SetActive(false);
			btnTab1.color = colGreen;
			btnTab2.color = colBlack;
			btnTab3.color = colBlack;
			txtTab1.fontSize = 36;
			txtTab2.fontSize = 24;
			txtTab3.fontSize = 24;
			StartCoroutine(SetNavigation(0));
		}
	}

	/// <summary>
	/// _index is zero-based, but the video number is 1-based: for tutorial "A", _index 2 loads
	/// "A-3".
	/// </summary>
	public void GotoSub(int _index) {
		contentText.text = I2.Loc.LocalizationManager.GetTranslation("Helpbook/" + tutorials[currentSelectedEntry].entries[_index].textID, true);
		LoadVideo(tutorials[currentSelectedEntry].ID + "-" + (_index + 1));

		switch (_index) {
			case 0:
				btnTab1.color = colGreen;
				btnTab2.color = colBlack;
				btnTab3.color = colBlack;
				txtTab1.fontSize = 36;
				txtTab2.fontSize = 24;
				txtTab3.fontSize = 24;
				break;
			case 1:
				btnTab1.color = colBlack;
				btnTab2.color = colGreen;
				btnTab3.color = colBlack;
				txtTab1.fontSize = 24;
				txtTab2.fontSize = 36;
				txtTab3.fontSize = 24;
				break;
			case 2:
				btnTab1.color = colBlack;
				btnTab2.color = colBlack;
				btnTab3.color = colGreen;
				txtTab1.fontSize = 24;
				txtTab2.fontSize = 24;
				txtTab3.fontSize = 36;
				break;
		}
	}

	/// <summary>
	/// WaitForSecondsRealtime ignores Time.timeScale, so the delay still ends while the game is
	/// paused. The lines indicator y is -(230 - y - 17), which is y - 213; a button at y -100 puts
	/// the lines at -313.
	/// </summary>
	private IEnumerator SetNavigation(int i) {
		yield return new WaitForSecondsRealtime(0.1f);
		tutorials[i].txtButton.rectTransform.localScale = new Vector3(1,1,1);
		tutorials[i].buttonScript.isSelected = true;
		lines.anchoredPosition = new Vector2(0, -(230.0f + -tutorials[i].txtButton.rectTransform.anchoredPosition3D.y - 17.0f));
		linesScript.clickedYPos = tutorials[i].txtButton.rectTransform.anchoredPosition3D.y;
	}

	private void LoadVideo(string _id) {
		ump.Path = "file:///Video/Tutorials/" + _id + ".mp4";
		ump.Play();
	}
}
