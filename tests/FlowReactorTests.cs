// Job 20: the FlowReactor runtime runs the game's own nodes, one sequence at a time (serial) or each on its own instance (parallel).
using System;
using System.Collections.Generic;
using System.IO;
using calnelio.FlowReactor;
using UnityEngine;
using Xunit;

public class FlowReactorTests : IDisposable
{
	/// <summary>
	/// logs gets every message text Unity logs, and events every id that FlowReactorEvents.NewEvent
	/// reports.
	/// </summary>
	readonly List<string> logs = new List<string>();
	readonly List<string> events = new List<string>();

	public FlowReactorTests()
	{
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", Path.Combine(Path.GetTempPath(), "mars-tests"));
		Engine.Reset();
		Application.logMessageReceived += (text, stack, type) => this.logs.Add(text);
		FlowReactorEvents.NewEvent += this.events.Add;
	}

	public void Dispose()
	{
		FlowReactorEvents.NewEvent -= this.events.Add;
	}

	/// <summary>
	/// Builds a reactor with one child Sequence for each name in argument order, so sequence
	/// indices follow that order.
	/// </summary>
	static FlowReactor Reactor(FlowReactor.RunMode mode, params string[] sequences)
	{
		FlowReactor fr = new GameObject("FlowReactor").AddComponent<FlowReactor>();
		fr.runMode = mode;
		foreach (string name in sequences)
		{
			Sequence sq = new GameObject(name).AddComponent<Sequence>();
			sq.sqname = name;
			sq.transform.parent = fr.transform;
			fr.sequences.Add(sq);
		}
		return fr;
	}

	// Adds a node at the end of a sequence, joined to the node before it.
	static T Add<T>(FlowReactor fr, int sequence) where T : Node
	{
		Sequence sq = fr.sequences[sequence];
		T node = new GameObject(typeof(T).Name).AddComponent<T>();
		node.transform.parent = sq.transform;
		node.flowReactor = fr;
		node.sequenceIndex = sequence;
		// The GameObject's instance ID gives each node an ID that differs from every other live
		// object's.
		node.ID = node.gameObject.GetInstanceID();
		node.nextNode = new List<Node>();
		node.slots = new List<bool>();
		// Linking the previous last node to this one makes each sequence a single chain; the first
		// node of a sequence has nothing to link from.
		if (sq.nodes.Count > 0)
		{
			sq.nodes[sq.nodes.Count - 1].nextNode.Add(node);
		}
		sq.nodes.Add(node);
		return node;
	}

	[Fact]
	public void SerialRunGoesNodeByNodeWaitsAndJumpsToAnotherSequence()
	{
		FlowReactor fr = Reactor(FlowReactor.RunMode.serial, "intro", "outro");
		Add<DebugLog>(fr, 0).value = "one";
		// After 5 frames only "one" is logged because the 0.5 s wait holds the chain; after
		// another second GotoSequence has moved on to sequence 1, so runSerialSequenceIndex ends
		// at 1.
		Add<WaitForTime>(fr, 0)._delay = 0.5f;
		GotoSequence go = Add<GotoSequence>(fr, 0);
		go.fr = fr;
		go.selectedSequence = 1;
		Add<DebugLog>(fr, 1).value = "two";
		Add<TriggerEvent>(fr, 1).eventID = "OUTRO_DONE";

		Engine.RunFrames(5);
		Assert.Contains("one", this.logs);
		Assert.DoesNotContain("two", this.logs);

		Engine.RunSeconds(1f);
		Assert.Equal(new[] { "one", "two" }, this.logs.FindAll(l => l == "one" || l == "two"));
		Assert.Equal(new[] { "OUTRO_DONE" }, this.events);
		Assert.Equal(1, fr.runSerialSequenceIndex);
		Assert.Contains("[FlowReactor] Exit main loop", this.logs);
	}

	[Fact]
	public void ParallelRunGivesEachFurtherSequenceItsOwnInstance()
	{
		FlowReactor fr = Reactor(FlowReactor.RunMode.parallel, "main", "side");
		Add<DebugLog>(fr, 0).value = "main";
		Add<WaitForTime>(fr, 0)._delay = 1f;
		Add<TriggerEvent>(fr, 0).eventID = "MAIN_DONE";
		Add<DebugLog>(fr, 1).value = "side";
		Add<TriggerEvent>(fr, 1).eventID = "SIDE_DONE";

		Engine.RunFrames(10);
		// In parallel mode the second sequence runs on its own object, "side [INSTANCE]", set to
		// serial with index 1; SIDE_DONE comes first because the main sequence waits 1 s before
		// its event.
		FlowReactor side = GameObject.Find("side [INSTANCE]").GetComponent<FlowReactor>();
		Assert.Equal(FlowReactor.RunMode.serial, side.runMode);
		Assert.Equal(1, side.runSerialSequenceIndex);
		Assert.Equal(new[] { "SIDE_DONE" }, this.events);

		Engine.RunSeconds(1.5f);
		Assert.Equal(new[] { "SIDE_DONE", "MAIN_DONE" }, this.events);
		// Assert.Single checks that each message was logged exactly once, so neither sequence ran
		// twice.
		Assert.Single(this.logs, "main");
		Assert.Single(this.logs, "side");
	}

	[Fact]
	public void NothingRunsInSkirmish()
	{
		// With skirmishMode on, no TriggerEvent fires within five frames.
		LevelName.Instance.skirmishMode = true;
		FlowReactor fr = Reactor(FlowReactor.RunMode.serial, "intro");
		Add<TriggerEvent>(fr, 0).eventID = "START";
		Engine.RunFrames(5);
		Assert.Empty(this.events);
	}
}
