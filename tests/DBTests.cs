// The game database: values from StreamingAssets/Main/data, per-instance copies in the temp database, the DB editor's add/remove/save, a construction button priced from it (job 9).
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class DBTests
{
	public DBTests()
	{
		// Sets MARS_PERSISTENT to a mars-tests folder under the system temp path before
		// Engine.Reset runs, so the reset already sees that value; xUnit builds a new DBTests
		// instance for each fact, so this runs before every test.
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", Path.Combine(Path.GetTempPath(), "mars-tests"));
		Engine.Reset();
	}

	[Fact]
	public void AnInstanceChangesOnlyItsOwnCopyOfABuildingsValues()
	{
		DBSystemManager db = DBSystemManager.Instance;
		// The base health is checked positive first so that the later value, 50 lower, is a
		// distinct number to compare against.
		float health = db.ReturnFloatValue("DBDefence", "MACHINEGUN_1", "_Health");
		Assert.True(health > 0f);
		var first = new GameObject("gun1");
		// Two instances, keys "1" and "2", are registered in DBBuildingsTemp as copies of
		// MACHINEGUN_1; the asserts below show each starts with the source values and keeps the
		// source id in cloneID and the passed GameObject in dataGameObject.
		db.RegisterToTempSystem("DBDefence", "DBBuildingsTemp", "MACHINEGUN_1", "1", first);
		db.RegisterToTempSystem("DBDefence", "DBBuildingsTemp", "MACHINEGUN_1", "2", new GameObject("gun2"));

		// Example: with a base health of 100, instance "1" then reads 50 while instance "2" and
		// the DBDefence row still read 100.
		db.SetFloatValue("DBBuildingsTemp", "1", "_Health", health - 50f);

		Assert.Equal(health - 50f, db.ReturnFloatValue("DBBuildingsTemp", "1", "_Health"));
		Assert.Equal(health, db.ReturnFloatValue("DBBuildingsTemp", "2", "_Health"));
		Assert.Equal(health, db.ReturnFloatValue("DBDefence", "MACHINEGUN_1", "_Health"));
		Assert.Equal("MACHINEGUN_1", db.ReturnRootDictionaryFromDB("DBBuildingsTemp")["1"].cloneID);
		Assert.Same(first, db.ReturnRootDictionaryFromDB("DBBuildingsTemp")["1"].dataGameObject);

		// After removal, key "1" reads 0, the same result a missing entry gives in the next test,
		// while "2" is untouched.
		db.RemoveFromDBSystem("DBBuildingsTemp", "1");
		Assert.Equal(0f, db.ReturnFloatValue("DBBuildingsTemp", "1", "_Health"));
		Assert.Equal(health, db.ReturnFloatValue("DBBuildingsTemp", "2", "_Health"));
	}

	[Fact]
	public void MissingValuesReadAsZeroAndSettingOneAddsIt()
	{
		DBSystemManager db = DBSystemManager.Instance;
		// A missing field, a missing root key and a missing database all read as 0, and a pool
		// lookup with no object gives null instead of throwing.
		Assert.Equal(0f, db.ReturnFloatValue("DBGlobal", "HUB_1", "_FireStrength"));
		Assert.Equal(0f, db.ReturnFloatValue("DBGlobal", "NOSUCHBUILDING", "_Health"));
		Assert.Equal(0f, db.ReturnFloatValue("NoSuchDatabase", "HUB_1", "_Health"));
		Assert.Null(db.ReturnGameObjectFromPool("DBGameObjects", "MACHINEGUN_1"));

		// Setting a value under a key the database does not have creates the entry, so the read
		// right after returns 1.
		db.SetFloatValue("DBTechAvailability", "NEWTECH", "_TechAvailable", 1f);
		Assert.Equal(1f, db.ReturnFloatValue("DBTechAvailability", "NEWTECH", "_TechAvailable"));
	}

	[Fact]
	public void EachDifficultyFolderLoadsItsOwnValues()
	{
		DBSystemManager db = DBSystemManager.Instance;
		Assert.Equal(3, db.dataFolders.Count);
		Assert.Equal(0, db.loadedDataFolder);
		float easy = db.ReturnFloatValue("DBUnits", "WALKER", "_Health");
		// Written before the switch to show that a reload drops runtime changes: after loading
		// folder 2 this value reads 0 again.
		db.SetFloatValue("DBPerksNEW", "TURBO", "_Active", 1f);

		// Loads the third of the three folders; loadedDataFolderID then equals dataFolders[2], and
		// WALKER's health is higher than it was in folder 0.
		db.SetAndLoadAllMainPaths(2);

		Assert.Equal(db.dataFolders[2], db.loadedDataFolderID);
		Assert.True(db.ReturnFloatValue("DBUnits", "WALKER", "_Health") > easy);
		Assert.Equal(0f, db.ReturnFloatValue("DBPerksNEW", "TURBO", "_Active"));
		// The campaign order is checked on the first three keys that ReturnDBKeys returns for
		// _Level.
		Assert.Equal(new[] { "BORDERZONE", "DUSTATTWINCRATERS", "BROKENPLAINS" }, db.ReturnDBKeys("DBCampaign", "_Level").GetRange(0, 3));
		Assert.True(db.isDefence("MINIGUN"));
		Assert.False(db.isDefence("HUB_1"));
	}

	[Fact]
	public void TheEditorAddsRemovesSavesAndLoadsADatabase()
	{
		// The DevMode flag is saved here and put back in finally, and the temp file is deleted
		// there, so later tests see the original state.
		bool devMode = CommandLineReader.DevMode;
		string file = Path.Combine(Path.GetTempPath(), "mars-tests-DBStatistics.json");
		try
		{
			CommandLineReader.DevMode = true;
			DBSystemManager db = DBSystemManager.Instance;
			var editor = db.gameObject.AddComponent<DBSystemEditor>();
			editor.dbSystemManager = db;
			DBSystem stats = db.dbSystems.Find(s => s.dataSystemName == "DBStatistics");
			// Pointing the statistics system at a temp file makes the Save and Load presses below
			// write and read that file.
			stats.path = file;
			Engine.Frame();
			EventManager.instance.Raise(new DebugModeEvent(true));
			Press("Database");
			Press("DBStatistics");

			// A root key RUN2 is added, then selected through rootSearchKey, then given a child
			// _Kills, which starts at 0.
			Type(editor, "newRootKey", "RUN2");
			Press("add new");
			Type(editor, "rootSearchKey", "RUN2");
			Type(editor, "newChildKey", "_Kills");
			Press("+");
			Assert.Equal(0f, stats.db.data["RUN2"].dataValues["_Kills"]);
			Press("Save");
			// The saved JSON is matched as text, so the spacing and the "0.0" number format are
			// part of what this checks.
			Assert.Contains("\"RUN2\": {\"_Kills\":0.0}", File.ReadAllText(file));

			Type(editor, "rootSearchKey", "Global");
			// "x" removes the searched root Global only in memory; Load then reads the file back,
			// which brings Global back and keeps RUN2 because Save wrote it.
			Press("x");
			Assert.False(stats.db.data.ContainsKey("Global"));
			Press("Load");
			Assert.True(stats.db.data.ContainsKey("Global"));
			Assert.True(stats.db.data.ContainsKey("RUN2"));
		}
		finally
		{
			CommandLineReader.DevMode = devMode;
			File.Delete(file);
		}
	}

	[Fact]
	public void TheConstructionButtonPricesItsBuildingFromTheData()
	{
		Scenes.Register();
		Engine.LoadScene("02_missionScene");
		Engine.Frame();
		var go = new GameObject("BtnMachinegun");
		var button = go.AddComponent<UIButton>();
		button.normalImage = new GameObject("normal").AddComponent<UnityEngine.UI.Image>();
		button.mouseOverImage = new GameObject("over").AddComponent<UnityEngine.UI.Image>();
		var build = go.AddComponent<UIConstructionBldBtn>();
		build.id = "MACHINEGUN_1";
		build.dbSystemID = "DBDefence";
		build.button = button;
		float costs = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MACHINEGUN_1", "_BuildCosts");

		// The cast truncates the price to whole credits; one credit short leaves the button
		// Deactive and exactly the price makes it Active, so the check is inclusive.
		ResourcesManager.Instance.prop.credits = (int)costs - 1;
		EventManager.instance.Raise(new CheckAvailableBuildings());
		Assert.Equal(UIButton.ButtonStates.Deactive, button.buttonState);

		ResourcesManager.Instance.prop.credits = (int)costs;
		EventManager.instance.Raise(new CheckAvailableBuildings());
		Assert.Equal(UIButton.ButtonStates.Active, button.buttonState);
	}

	/// <summary>
	/// Each press is followed by a frame so the GUI handles it before the next step runs.
	/// </summary>
	static void Press(string label)
	{
		GUI.PressButton(label);
		Engine.Frame();
	}

	// what the player types into the editor's text fields
	static void Type(DBSystemEditor editor, string field, string text)
	{
		// Instance and NonPublic find only non-public instance fields; a wrong name makes GetField
		// return null, and SetValue then throws a NullReferenceException.
		typeof(DBSystemEditor).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(editor, text);
	}
}
