using System;
using System.IO;
using UnityEngine;
using Xunit;
public class ZzDebug
{
	static void P(string s) => System.Console.WriteLine(s);
	[Fact]
	public void Dbg()
	{
		var sw = System.Diagnostics.Stopwatch.StartNew();
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", Path.Combine(Path.GetTempPath(), "mars-mission-tests"));
		Engine.Reset();
		Scenes.Register();
		_ = DBSystemManager.Instance;
		Engine.LoadScene("Init");
		LevelName.Instance.dlcName = "Campaign";
		Engine.RunSeconds(11f);
		P("ready " + CameraNavigation.Instance.ready + " credits " + ResourcesManager.Instance.prop.credits + " t " + sw.ElapsedMilliseconds);
		var bm = BuildManager.Instance;
		Input.SimulateMouse(Camera.main.WorldToScreenPoint(new Vector3(10, 0, 10)));
		Input.SimulateKeyDown(KeyCode.H);
		Engine.RunFrames(3);
		P("buildMode " + bm.buildMode + " cursor " + bm.cursor + " pos " + bm.cursor?.transform.position + " mouse " + Input.mousePosition);
		var gps = bm.cursor?.GetComponentInChildren<GridProjectionSystem>();
		P("gps ok " + gps?.projectionOK + " layer " + (int)gps.projectionLayer);
		Engine.RunFrames(10);
		P("gps ok " + gps?.projectionOK + " pos " + bm.cursor?.transform.position + " t " + sw.ElapsedMilliseconds);
		Input.SimulateMouse(Input.mousePosition, 0);
		Engine.RunFrames(3);
		P("hubs " + bm.buildedHubCount + " credits " + ResourcesManager.Instance.prop.credits + " builded " + bm.buildedBuildings.Count + " buildMode " + bm.buildMode);
		Engine.RunSeconds(6f);
		var hub = bm.buildedBuildings[bm.buildedBuildings.Count - 1];
		P("hub built " + hub.building.isBuilded + " energy " + hub.hub.localEnergy + " t " + sw.ElapsedMilliseconds);
	}
}
