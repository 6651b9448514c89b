// The player's input as the engine stand-in carries it to the game's components: the mouse over a world object through the camera's
// raycaster, keys held over many frames.
using System.Collections.Generic;
using Marsform;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class InputTests
{
	/// <summary>
	/// xUnit builds a new instance of the class for each test method, so Engine.Reset runs before
	/// every test.
	/// </summary>
	public InputTests() { Engine.Reset(); }

	/// <summary>
	/// Builds a hoverable world object: the BoxCollider is what the camera's PhysicsRaycaster hits,
	/// and the handler's monolith field is set to the object's own MeshRenderer, whose material
	/// carries the outline width. A caller can null that field to make the handler fail.
	/// </summary>
	static MonolithPointerEvents Monolith(Vector3 at)
	{
		var go = new GameObject("Monolith");
		go.transform.position = at;
		go.AddComponent<BoxCollider>();
		var events = go.AddComponent<MonolithPointerEvents>();
		events.monolith = go.AddComponent<MeshRenderer>();
		return events;
	}

	[Fact]
	public void TheMouseOverAWorldObjectOutlinesItThroughTheCameraRaycasterAndAFailingHandlerIsLogged()
	{
		var cam = new GameObject("Main Camera") { tag = "MainCamera" };
		cam.AddComponent<Camera>();
		PhysicsRaycaster raycaster = cam.AddComponent<PhysicsRaycaster>();
		new GameObject("EventSystem").AddComponent<EventSystem>();
		MonolithPointerEvents monolith = Monolith(new Vector3(0f, 0f, 10f));
		MonolithPointerEvents broken = Monolith(new Vector3(3f, 0f, 10f));
		broken.monolith = null;
		var errors = new List<string>();
		// Only messages logged as LogType.Exception are kept, so plain logs and warnings cannot
		// satisfy the Contains check below.
		Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) errors.Add(text); };
		// The material is read once, so the hover check and the later checks all look at the same
		// instance.
		Material outline = monolith.monolith.material;

		Input.SimulateMouse(Camera.main.WorldToScreenPoint(monolith.transform.position));
		Engine.RunFrames(1);
		Assert.Equal(0.08f, outline.GetFloat("_ASEOutlineWidth"));
		Input.SimulateMouse(Camera.main.WorldToScreenPoint(broken.transform.position));
		Engine.RunFrames(1);
		// Moving onto the broken object takes the pointer off the first one, which brings its
		// width back to 0. The second handler's failure shows up in the log, and the frame still
		// completes.
		Assert.Equal(0f, outline.GetFloat("_ASEOutlineWidth"));
		Assert.Contains(errors, e => e.StartsWith("NullReferenceException"));
		// The pointer is parked at the screen corner so nothing is hovered when the raycaster is
		// switched off.
		Input.SimulateMouse(Vector3.zero);
		Engine.RunFrames(1);

		// while the game turns the raycaster off (a building being placed), the world gets no pointer events
		raycaster.enabled = false;
		// With the raycaster disabled, hovering the same object as before must leave its outline
		// at 0.
		Input.SimulateMouse(Camera.main.WorldToScreenPoint(monolith.transform.position));
		Engine.RunFrames(1);
		Assert.Equal(0f, outline.GetFloat("_ASEOutlineWidth"));
	}

	[Fact]
	public void AHeldKeyStaysDownUntilReleased()
	{
		var cam = new GameObject("EditorCamera").AddComponent<MarsformCameraNavigation>();
		Input.SimulateKeyHold(KeyCode.N);
		// Two frames are run, and the key still reads as held after both, not just on the frame it
		// went down.
		Engine.RunFrames(2);
		Assert.True(Input.GetKey(KeyCode.N));
		Input.SimulateAxis("Mouse ScrollWheel", 1f);
		Engine.RunFrames(1);
		// While N is held, a scroll of 1 leaves the camera at the origin.
		Assert.Equal(Vector3.zero, cam.transform.position);
		Input.SimulateKeyRelease(KeyCode.N);
		Engine.RunFrames(1);
		Assert.True(Input.GetKeyUp(KeyCode.N));
		// After the release, the same scroll moves the camera forward along z.
		Input.SimulateAxis("Mouse ScrollWheel", 1f);
		Engine.RunFrames(1);
		Assert.True(cam.transform.position.z > 0f);
	}
}
