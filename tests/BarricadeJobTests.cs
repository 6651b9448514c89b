// Job 9 for the barricade wall: the lander's ring menu's barricade button starts the drag-to-build tool; a press and release on the
// global build grid builds a wall piece there and charges its cost; a right click ends the tool; the wall's ring menu (a click on the wall) sells walls by click.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class BarricadeJobTests
{
	[Fact]
	public void TheLandersBarricadeButtonThenAPressAndReleaseOnTheGridBuildsAWallPieceAndChargesItThenItIsSold()
	{
		// The game's persistent folder is pointed at a temp directory before Engine.Reset and the
		// scenes run the game's own code.
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", Path.Combine(Path.GetTempPath(), "mars-barricade-tests"));
		Engine.Reset();
		Scenes.Register();
		Engine.LoadScene("Init");
		LevelName.Instance.dlcName = "Campaign";
		Engine.RunSeconds(11f);
		Building lander = BuildManager.Instance.landerBuildingInfo.building;
		Input.SimulateMouse(Camera.main.WorldToScreenPoint(lander.transform.position + Vector3.up * 3f), 0); // a click on the lander opens its ring
		Engine.RunSeconds(1.1f);
		PointerInput.Click(GameObject.Find("Canvas/RingMenuLander/BtnBARRICADE"));
		Engine.RunFrames(3);
		Input.SimulateMouse(Camera.main.WorldToScreenPoint(new Vector3(10.5f, 0f, 20.5f)), 0);
		Engine.RunFrames(3);
		Building wall = BuildManager.Instance.buildedBuildings.Last().building;
		Assert.True(wall.isWall);
		// The press at 10.5/20.5 gives a piece at 10/20: the grid takes the cell the point falls
		// in, and the asserts allow one decimal place.
		Assert.Equal(10f, wall.transform.position.x, 1);
		Assert.Equal(20f, wall.transform.position.z, 1);
		// The campaign start of 1500 credits less one piece's price of 20.
		Assert.Equal(1500 - 20, ResourcesManager.Instance.prop.credits);

		// a right click ends the tool; the wall's ring menu's sell button, then a click on the wall sells it
		Input.SimulateMouse(Input.mousePosition, 1);
		Engine.RunSeconds(2.5f);
		Assert.Null(UnityEngine.Object.FindObjectOfType<BarricadeBuildSystem>());
		Assert.False(BuildManager.Instance.buildMode);
		Assert.True(wall.isBuilded);
		Input.SimulateMouse(Camera.main.WorldToScreenPoint(new Vector3(11f, 1f, 21f)), 0); // a click on the wall opens its ring
		Engine.RunSeconds(1.1f);
		Assert.True(UIManager.Instance.ringMenuWall.isOpen);
		PointerInput.Click(GameObject.Find("Canvas/RingMenuWall/btnSell"));
		Engine.RunFrames(3);
		// With the sell button chosen, a second click on the wall marks it for selling.
		Input.SimulateMouse(Camera.main.WorldToScreenPoint(new Vector3(11f, 1f, 21f)), 0);
		Engine.RunFrames(3);
		Assert.True(wall.isSelling);
	}
}
