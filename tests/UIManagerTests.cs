// Jobs 11 (ring menu on a building) and 28 (pause, game speed, in-game options) through UIManager on the mission scene.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// Counts the pause and resume events UIManager raises while the tests drive the time control, the
/// options window and the ring menus on a loaded mission scene.
/// </summary>
public class UIManagerTests : IDisposable
{
	int paused, resumed;
	/// <summary>
	/// The delegates are kept in fields so that Dispose removes the same instances it added; a new
	/// lambda would not match them.
	/// </summary>
	readonly EventManager.EventDelegate<OnGamePause> onPause;
	readonly EventManager.EventDelegate<OnGameResume> onResume;

	public UIManagerTests()
	{
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", Path.Combine(Path.GetTempPath(), "mars-tests"));
		Engine.Reset();
		Scenes.Register();
		// Each test gets a freshly loaded mission scene, and one frame runs before
		// UIManager.Instance is used.
		Engine.LoadScene("02_missionScene");
		Engine.Frame();
		this.onPause = e => this.paused++;
		this.onResume = e => this.resumed++;
		EventManager.instance.AddListener(this.onPause);
		EventManager.instance.AddListener(this.onResume);
	}

	public void Dispose()
	{
		EventManager.instance.RemoveListener(this.onPause);
		EventManager.instance.RemoveListener(this.onResume);
		// Time.timeScale is static, so a test that paused or sped up the game would otherwise
		// leave that speed for the next one.
		Time.timeScale = 1f;
	}

	static UIManager UI { get { return UIManager.Instance; } }

	/// <summary>
	/// Clicks a time control button, runs a frame so the click takes effect, and returns the button
	/// so its toggle state can be checked.
	/// </summary>
	static UIButton TimeButton(string name)
	{
		GameObject go = GameObject.Find("Canvas/TimeControl/" + name);
		PointerInput.Click(go);
		Engine.Frame();
		return go.GetComponent<UIButton>();
	}

	// A built machine gun tower of the database, with the collider its pointer events sit on.
	static Building Tower(string name, string id = "MACHINEGUN")
	{
		var tower = new GameObject(name);
		var level = new GameObject("Level1");
		// The Level1 child becomes the building's level 1, with its mesh renderer and BuildingHit.
		level.transform.SetParent(tower.transform, false);
		var pointer = new GameObject("Pointer");
		pointer.transform.SetParent(tower.transform, false);
		// The collider on the Pointer child is what the building's pointer events need; Open
		// passes this child to the ring menu.
		pointer.AddComponent<BoxCollider>();
		Building b = tower.AddComponent<Building>();
		b.isDefence = id != "HUB";
		b.isHub = id == "HUB";
		b.isBuilded = true;
		b.dbSystemID = id == "HUB" ? "DBGlobal" : "DBDefence";
		// One data ID per level, e.g. "MACHINEGUN_1" to "MACHINEGUN_3"; registration below uses
		// the first one.
		b.dataID = new[] { id + "_1", id + "_2", id + "_3" };
		b.levels.Add(new Building.localLevel { go = new List<GameObject> { level }, matGo = new List<Material>(), meshRenderer = level.AddComponent<MeshRenderer>() });
		b.buildingHit = level.AddComponent<BuildingHit>();
		if (b.isHub) tower.AddComponent<Hub>();
		// Runs a frame so the new components start before the building is registered in its
		// database's temp system.
		Engine.Frame();
		DBSystemManager.Instance.RegisterToTempSystem(b.dbSystemID, b.dbTempSystemID, b.dataID[0], b.instanceIDSTRING, tower);
		return b;
	}

	// As BuildingPointerEvents opens it when the building is pressed; the ring menu's open tween takes 0.2 s.
	static void Open(Building b)
	{
		UI.OpenRingMenu(b, b.transform.Find("Pointer"));
		Engine.RunFrames(20);
	}

	[Fact]
	public void TheTimeControlPausesResumesAndChangesTheGameSpeed()
	{
		UIButton pause = TimeButton("btnPause");
		Assert.Equal(0f, Time.timeScale);
		Assert.True(UI.gamePause);
		Assert.True(pause.toggleActive);
		Assert.Equal(1, this.paused);
		// Play undoes the pause: speed 1, its own toggle on, the pause toggle off, and one resume
		// event.
		UIButton play = TimeButton("btnPlay");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(UI.gamePause);
		Assert.True(play.toggleActive);
		Assert.False(pause.toggleActive);
		Assert.Equal(1, this.resumed);
		// The speed buttons set 2, 3 and 0.5 without raising another resume; the count stays at 1.
		TimeButton("btnForward");
		Assert.Equal(2f, Time.timeScale);
		TimeButton("btnForward2");
		Assert.Equal(3f, Time.timeScale);
		TimeButton("btnSlowmo");
		Assert.Equal(0.5f, Time.timeScale);
		Assert.Equal(1, this.resumed);
	}

	[Fact]
	public void EscapeOpensTheOptionsOverThePausedGameAndClosesThemAgain()
	{
		// The landing comes before Escape, as in a running mission.
		EventManager.instance.Raise(new LanderLandedEvent());
		Input.SimulateKeyDown(KeyCode.Escape);
		Engine.RunFrames(2);
		Assert.True(UI.isOptionsWindowOpen);
		Assert.True(UI.optionsWindow.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(1, this.paused);
		Input.SimulateKeyDown(KeyCode.Escape);
		Engine.RunFrames(2);
		Assert.False(UI.isOptionsWindowOpen);
		Assert.False(UI.optionsWindow.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1, this.resumed);
	}

	[Fact]
	public void SelectingABuildingOpensItsRingMenuAndClosingPutsItAway()
	{
		Building tower = Tower("Tower");
		Open(tower);
		RingMenu menu = UI.ringMenuDefence;
		Assert.Same(tower, UI.selectedScript);
		Assert.Same(menu, UI.currentOpenRingMenu);
		Assert.True(menu.gameObject.activeSelf && menu.isOpen);
		Assert.True(tower.ringMenuOpen && UI.buildingsMenuOpen);
		// The defence ring menu opens at a width of 240.
		Assert.Equal(240f, UI.ringMenuDefence.ringMenu.sizeDelta.x);
		UI.CloseRingMenu();
		Engine.RunFrames(20);
		Assert.False(menu.gameObject.activeSelf || menu.isOpen);
		Assert.False(tower.ringMenuOpen || UI.buildingsMenuOpen);
		Assert.Null(UI.currentOpenRingMenu);
	}

	[Fact]
	public void AHubOpensTheHubMenuForConstructionAndClosesTheMenuOpenBefore()
	{
		Building tower = Tower("Tower");
		Building hub = Tower("Hub", "HUB");
		Open(tower);
		Open(hub);
		// Opening the hub closes the defence menu that was open before and clears the tower's
		// flag.
		Assert.False(UI.ringMenuDefence.gameObject.activeSelf || tower.ringMenuOpen);
		Assert.True(UI.ringMenuHub.isOpen && hub.ringMenuOpen);
		Assert.Same(hub.GetComponent<Hub>(), UI.selectedHubScript);
		Assert.Same(hub, UI.selectedHubBuildingScript);
	}

	[Fact]
	public void ATaskLocksTheRingMenuButtonsButOneUntilItIsHidden()
	{
		// Locks the ring menu buttons, all but the one with ID "CREW", until the unlock event.
		EventManager.instance.Raise(new LockRingMenuButtonsEvent("CREW", true));
		Assert.True(UI.ringMenuLockOverride);
		Assert.Equal("CREW", UI.ringMenuLockOverrideID);
		EventManager.instance.Raise(new UnlockRingMenuButtonsEvent());
		Assert.False(UI.ringMenuLockOverride);
	}

	[Fact]
	public void ResumingLeavesAWindowsPauseButANormalSpeedRaisesNoResume()
	{
		// At normal speed the game is not paused, so resuming raises no event.
		UI.ResumeGame();
		Assert.Equal(0, this.resumed);
		Time.timeScale = UI.timescalePause; // the perks window pauses this way
		UI.ResumeGame();
		// Resuming from the window's pause speed restores 1 and raises one resume.
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1, this.resumed);
	}
}
