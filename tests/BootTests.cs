// Job 1: boot and intro video, through the game's own scene scripts on the start program's scenes.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so this runs before every test: save data goes to
	/// a temp folder, the world is reset, and the scenes are registered before any LoadScene.
	/// </summary>
	public BootTests()
	{
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", Path.Combine(Path.GetTempPath(), "mars-tests"));
		Engine.Reset();
		SteamManager.Instance.gameIsValid = true;
		Scenes.Register();
	}

	static int Active { get { return SceneManager.GetActiveScene().buildIndex; } }

	[Fact]
	public void EscapeSkipsTheStartVideoToSceneOne()
	{
		Engine.LoadScene(0);
		Engine.RunFrames(30);
		Assert.Equal(0, Active);
		var video = UnityEngine.Object.FindObjectOfType<UniversalMediaPlayer>();
		// The intro video must be found playing before Escape is pressed, so that the skip is what
		// stops it.
		Assert.True(video.IsPlaying);
		Input.SimulateKeyDown(KeyCode.Escape);
		Engine.RunFrames(2);
		Assert.Equal(1, Active);
		// A destroyed Unity object compares equal to null, so this shows the player went with the
		// unloaded scene.
		Assert.True(video == null);
	}

	[Fact]
	public void TheStartVideoEndingGoesOnByItself()
	{
		Engine.LoadScene(0);
		Engine.RunSeconds(9f);
		Assert.Equal(0, Active);
		// The clip must end between 9 and 10.5 seconds of play: still scene 0 at the first check,
		// another scene after the second.
		Engine.RunSeconds(1.5f);
		Assert.NotEqual(0, Active);
	}

	[Fact]
	public void PreloadGoesOnToTheMainMenuKeepingTheOptions()
	{
		Engine.LoadScene(1);
		var loader = UnityEngine.Object.FindObjectOfType<LoadMainScene>();
		Engine.RunFrames(2);
		Assert.Equal("01_main", SceneManager.GetActiveScene().name);
		// The loader goes with scene 1 once the main menu loads, while OptionsManager must outlive
		// the change.
		Assert.True(loader == null);
		GameObject options = GameObject.Find("OptionsManager");
		Assert.NotNull(options);
		Assert.NotNull(options.GetComponent("OptionsManager"));
	}

	[Fact]
	public void SpaceCyclesTheKeyart()
	{
		Engine.LoadScene("01_main");
		Engine.RunFrames(1);
		GameObject helm = GameObject.Find("Keyart/Helm");
		Input.SimulateKeyDown(KeyCode.Space);
		Engine.RunFrames(2);
		// GameObject.Find sees only active objects; three presses step through three keyart images
		// and come back to the helm.
		Assert.False(helm.activeSelf);
		Assert.NotNull(GameObject.Find("Keyart/MainBase"));
		Input.SimulateKeyDown(KeyCode.Space);
		Engine.RunFrames(2);
		Assert.NotNull(GameObject.Find("Keyart/Lander"));
		Input.SimulateKeyDown(KeyCode.Space);
		Engine.RunFrames(2);
		Assert.True(helm.activeSelf);
	}

	[Fact]
	public void TheIntroOffersSkipOnceTheMissionIsReadyAndEscapeStartsIt()
	{
		Engine.LoadScene("03_intro");
		Assert.Null(GameObject.Find("Canvas/BtnSkip"));
		// The skip button is missing at load and shows only after a few frames, once the mission
		// is ready.
		Engine.RunFrames(3);
		Assert.NotNull(GameObject.Find("Canvas/BtnSkip"));
		Assert.True(UnityEngine.Object.FindObjectOfType<UniversalMediaPlayer>().IsPlaying);
		Input.SimulateKeyDown(KeyCode.Escape);
		Engine.RunFrames(2);
		Assert.Equal("02_missionScene", SceneManager.GetActiveScene().name);
	}
}
