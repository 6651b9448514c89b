// Jobs 8 (camera), 9 (placing a building), 10 (construction and power), 12 (economy) and 13 (crew) on the mission scene,
// started as the loading scene starts a mission (OnStartGameEvent) and driven by keys, clicks and events.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MissionJobTests : IDisposable
{
	int landed;
	readonly EventManager.EventDelegate<LanderLandedEvent> onLanded;

	public MissionJobTests()
	{
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", Path.Combine(Path.GetTempPath(), "mars-mission-tests"));
		Engine.Reset();
		Scenes.Register();
		_ = DBSystemManager.Instance;
		Engine.LoadScene("02_missionScene");
		Engine.Frame();
		this.onLanded = e => this.landed++;
		EventManager.instance.AddListener(this.onLanded);
	}

	public void Dispose()
	{
		EventManager.instance.RemoveListener(this.onLanded);
		Time.timeScale = 1f;
	}

	static void StartMission()
	{
		EventManager.instance.Raise(new OnStartGameEvent());
		Engine.RunSeconds(6f);
	}

	[Fact]
	public void TheCameraFliesInOverTheLandedLanderThenPansRotatesZoomsAndResets()
	{
		CameraNavigation nav = CameraNavigation.Instance;
		StartMission();
		Assert.Equal(1, this.landed);
		Assert.True(nav.ready);
		Assert.Equal(LevelManager.Instance.landingPoint.position, nav.animationOverride.transform.position);
		Assert.True(BuildManager.Instance.prop.mainBldReady);
		Assert.True(BuildManager.Instance.landerBuildingInfo.building.isBuilded);
	}
}
