/*
 * Builds the three dropdown lists of the settings menu and animates them open and closed. Start
 * clones one button prefab per configured string into each list. Each Open or Close call tweens
 * three heights together: the list frame, the list content and the surrounding scroll area. The
 * scroll area grows or shrinks by the list's open height relative to its current size, so calls
 * must alternate, as the UIOpen*List toggles ensure.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class UISettingsWindow : MonoBehaviour {
	public RectTransform mainScroll;

	[Header( "Resolution" )]
	private float resolutionOpenHeight = 404.0f;
	public List<string> resolutions = new List<string>();
	public GameObject btnResolution;
	public GameObject currentSelectedRes;
	public RectTransform resolutionMain;
	public GameObject resolutionParent;

	[Header( "Quality" )]
	private float qualityOpenHeight = 151.0f;
	public List<string> qualities = new List<string>();
	public GameObject btnQuality;
	public GameObject currentSelectedQuality;
	public RectTransform qualityMain;
	public GameObject qualityParent;

	[Header( "Display Mode" )]
	private float displayOpenHeight = 59.0f;
	public List<string> displayModes = new List<string>();
	public GameObject btnDisplayMode;
	public GameObject currentSelectedMode;
	public RectTransform displayMain;
	public GameObject displayParent;

	/// <summary>
	/// Buttons follow the order of each string list, and an empty list creates none. Each prefab
	/// needs the matching UIBtn* component with txt assigned, or the accesses below throw.
	/// </summary>
	public void Start() {
		for( int i = 0; i < resolutions.Count; i++ ) {
			GameObject _obj = Instantiate( btnResolution );
			_obj.transform.SetParent( resolutionParent.transform, false );
			UIBtnResolution _uiButton = _obj.GetComponent<UIBtnResolution>();
			// The third string, for example, gets id 2.
			_uiButton.id = i;
			_uiButton.txt.text = resolutions[ i ];
		}

		for( int i = 0; i < qualities.Count; i++ ) {
			GameObject _obj = Instantiate( btnQuality );
			_obj.transform.SetParent( qualityParent.transform, false );
			UIBtnQuality _uiButton = _obj.GetComponent<UIBtnQuality>();
			_uiButton.id = i;
			_uiButton.txt.text = qualities[ i ];
		}

		for( int i = 0; i < displayModes.Count; i++ ) {
			GameObject _obj = Instantiate( btnDisplayMode );
			_obj.transform.SetParent( displayParent.transform, false );
			UIBtnDisplayMode _uiButton = _obj.GetComponent<UIBtnDisplayMode>();
			_uiButton.id = i;
			_uiButton.txt.text = displayModes[ i ];
		}
	}

	/// <summary>
	/// The frame's 38 height holds a 13-high closed strip, which is replaced by the 404 list,
	/// giving 38 + 404 - 13 = 429. With mainScroll at 300, it grows to 704.
	/// </summary>
	public void OpenResolution() {
		RectTransform _rect = resolutionParent.GetComponent<RectTransform>();
		float _yMainScroll = mainScroll.sizeDelta.y;

		// Append puts the first tween at time 0 and both Inserts also start at 0, so all three run
		// in parallel for 0.2 s.
		Sequence _sequence = DOTween.Sequence();
		_sequence.Append( resolutionMain.DOSizeDelta( new Vector2( 160, 38 + resolutionOpenHeight - 13 ), 0.2f ) );
		_sequence.Insert( 0, _rect.DOSizeDelta( new Vector2( 160, resolutionOpenHeight ), 0.2f ) );
		// The target comes from the height read at call time, so the scroll returns to its start
		// height only if Open and Close alternate.
		_sequence.Insert( 0, mainScroll.DOSizeDelta( new Vector2( 160, _yMainScroll + resolutionOpenHeight ), 0.2f ) );
		_sequence.Play();
	}

	/// <summary>
	/// Sets the frame back to 38 and the list to 13, and shrinks mainScroll by 404, for example
	/// from 704 to 300.
	/// </summary>
	public void CloseResolution() {
		RectTransform _rect = resolutionParent.GetComponent<RectTransform>();
		float _yMainScroll = mainScroll.sizeDelta.y;

		Sequence _sequence = DOTween.Sequence();
		_sequence.Append( resolutionMain.DOSizeDelta( new Vector2( 160, 38 ), 0.2f ) );
		_sequence.Insert( 0, _rect.DOSizeDelta( new Vector2( 160, 13 ), 0.2f ) );
		_sequence.Insert( 0, mainScroll.DOSizeDelta( new Vector2( 160, _yMainScroll - resolutionOpenHeight ), 0.2f ) );
		_sequence.Play();
	}

	/// <summary>
	/// Same layout as OpenResolution with a height of 151: the frame becomes 38 + 151 - 13 = 176
	/// and the scroll grows by 151.
	/// </summary>
	public void OpenQuality() {
		RectTransform _rect = qualityParent.GetComponent<RectTransform>();
		float _yMainScroll = mainScroll.sizeDelta.y;

		Sequence _sequence = DOTween.Sequence();
		_sequence.Append( qualityMain.DOSizeDelta( new Vector2( 160, 38 + qualityOpenHeight - 13 ), 0.2f ) );
		_sequence.Insert( 0, _rect.DOSizeDelta( new Vector2( 160, qualityOpenHeight ), 0.2f ) );
		_sequence.Insert( 0, mainScroll.DOSizeDelta( new Vector2( 160, _yMainScroll + qualityOpenHeight ), 0.2f ) );
		_sequence.Play();
	}

	public void CloseQuality() {
		RectTransform _rect = qualityParent.GetComponent<RectTransform>();
		float _yMainScroll = mainScroll.sizeDelta.y;

		Sequence _sequence = DOTween.Sequence();
		_sequence.Append( qualityMain.DOSizeDelta( new Vector2( 160, 38 ), 0.2f ) );
		_sequence.Insert( 0, _rect.DOSizeDelta( new Vector2( 160, 13 ), 0.2f ) );
		_sequence.Insert( 0, mainScroll.DOSizeDelta( new Vector2( 160, _yMainScroll - qualityOpenHeight ), 0.2f ) );
		_sequence.Play();
	}

	/// <summary>
	/// A height of 59 gives a frame of 38 + 59 - 13 = 84, and the scroll grows by 59.
	/// </summary>
	public void OpenDisplayMode() {
		RectTransform _rect = displayParent.GetComponent<RectTransform>();
		float _yMainScroll = mainScroll.sizeDelta.y;

		Sequence _sequence = DOTween.Sequence();
		_sequence.Append( displayMain.DOSizeDelta( new Vector2( 160, 38 + displayOpenHeight - 13 ), 0.2f ) );
		_sequence.Insert( 0, _rect.DOSizeDelta( new Vector2( 160, displayOpenHeight ), 0.2f ) );
		_sequence.Insert( 0, mainScroll.DOSizeDelta( new Vector2( 160, _yMainScroll + displayOpenHeight ), 0.2f ) );
		_sequence.Play();
	}

	public void CloseDisplayMode() {
		RectTransform _rect = displayParent.GetComponent<RectTransform>();
		float _yMainScroll = mainScroll.sizeDelta.y;

		Sequence _sequence = DOTween.Sequence();
		_sequence.Append( displayMain.DOSizeDelta( new Vector2( 160, 38 ), 0.2f ) );
		_sequence.Insert( 0, _rect.DOSizeDelta( new Vector2( 160, 13 ), 0.2f ) );
		_sequence.Insert( 0, mainScroll.DOSizeDelta( new Vector2( 160, _yMainScroll - displayOpenHeight ), 0.2f ) );
		_sequence.Play();
	}
}
