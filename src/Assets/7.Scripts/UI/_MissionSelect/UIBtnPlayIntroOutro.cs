/*
 * Plays a mission intro or the outro video on click and restores the screen when it ends. The
 * click fades out the music, picks a file in the current language with an English fallback, and
 * then starts the player, the cutscene, the overlay and the skip button. EndReached, registered
 * with the player in Start, hides these again and fades the music back in.
 */
using System.IO;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIBtnPlayIntroOutro : MonoBehaviour, IPointerClickHandler {
	public string id;
	public RawImage videoOverlay;
	public UniversalMediaPlayer mp;
	public GameObject btnSkip;

	public GameObject trailerBG;

	public CutsceneLocalisation cutscene;

	private void Start() {
		mp.AddEndReachedEvent( EndReached );
	}

	public void OnPointerClick( PointerEventData _data ) {
		AudioManager.instance.FadeOutMixer( "MusicVolume" );

		string _path = string.Empty;
		// Only the exact id "Outro" takes this branch; any other id is used as an intro folder and
		// file prefix.
		if( id == "Outro" ) {
			cutscene.type = CutsceneLocalisation.CutsceneType.OUTRO;
			_path = Path.Combine( Path.Combine( Path.Combine( Application.streamingAssetsPath, "Video" ), "Outro" ), "outro_" + I2.Loc.LocalizationManager.CurrentLanguage + ".m" );
			if( File.Exists( _path ) ) {
				_path = "file:///Video/Outro/outro_" + I2.Loc.LocalizationManager.CurrentLanguage + ".m";
			} else {
				_path = "file:///Video/Outro/outro_English.m";
			}
		} else {
			cutscene.type = CutsceneLocalisation.CutsceneType.Intro;
			_path = Path.Combine( Path.Combine( Path.Combine( Application.streamingAssetsPath, "Video" ), id ), id.ToLower() + "_" + I2.Loc.LocalizationManager.CurrentLanguage + ".mp4" );
			if( File.Exists( _path ) ) {
				_path = "file:///Video/" + id + "/" + id.ToLower() + "_" + I2.Loc.LocalizationManager.CurrentLanguage + ".mp4";
			} else {
				_path = "file:///Video/" + id + "/" + id.ToLower() + "_English.mp4";
			}
		}

		trailerBG.SetActive( true );
		mp.Path = _path;
		mp.Loop = false;
		mp.Play();
		cutscene.StartCutscene();
		videoOverlay.enabled = true;
		btnSkip.SetActive( true );
	}

	public void EndReached() {
		trailerBG.SetActive( false );
		mp.Loop = false;
		mp.Stop();
		videoOverlay.enabled = false;
		btnSkip.SetActive( false );
		AudioManager.instance.FadeInMixer( "MusicVolume" );
	}
}
