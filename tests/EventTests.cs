// The event hub's rules, and job 14's counters fed by the wave and kill events.
using System;
using System.Collections.Generic;
using Events;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EventTests
{
	/// <summary>
	/// Counts its calls, keeps the last event, and then runs an optional action, which lets a test
	/// make a listener throw or unsubscribe itself while an event is being raised.
	/// </summary>
	class Receiver
	{
		public int calls;
		public EnableBuildingEvent last;
		public Action then;

		public void Enabled(EnableBuildingEvent _event)
		{
			this.calls++;
			this.last = _event;
			this.then?.Invoke();
		}
	}

	[Fact]
	public void ListenerGetsEventsOfItsTypeWithTheirFields()
	{
		Receiver r = new Receiver();
		EventManager.instance.AddListener<EnableBuildingEvent>(r.Enabled);
		// The event is raised through its GameEvent base type and still reaches the
		// EnableBuildingEvent listener; the DisableBuildingEvent after it does not, so calls stays
		// at 1.
		GameEvent e = new EnableBuildingEvent(42, "HUB");
		EventManager.instance.Raise(e);
		EventManager.instance.Raise(new DisableBuildingEvent(42, false));
		EventManager.instance.RemoveListener<EnableBuildingEvent>(r.Enabled);
		Assert.Equal(1, r.calls);
		Assert.Equal(42, r.last.id);
		Assert.Equal("HUB", r.last.dataID);
	}

	[Fact]
	public void ListenerRemovedWithNewDelegateOfSameMethodIsNotCalled()
	{
		Receiver r = new Receiver(), other = new Receiver();
		// The delegate removed below is a new object, but it is bound to the same method and
		// target; delegate equality compares those two, so it removes the one added here.
		EventManager.instance.AddListener<EnableBuildingEvent>(new EventManager.EventDelegate<EnableBuildingEvent>(r.Enabled));
		EventManager.instance.AddListener<EnableBuildingEvent>(other.Enabled);
		EventManager.instance.RemoveListener<EnableBuildingEvent>(new EventManager.EventDelegate<EnableBuildingEvent>(r.Enabled));
		EventManager.instance.Raise(new EnableBuildingEvent(1, "HUB"));
		EventManager.instance.RemoveListener<EnableBuildingEvent>(other.Enabled);
		Assert.Equal(0, r.calls);
		Assert.Equal(1, other.calls);
	}

	[Fact]
	public void ThrowingOrSelfRemovingListenerDoesNotStopTheOthers()
	{
		Receiver thrower = new Receiver(), leaver = new Receiver(), last = new Receiver();
		// thrower fails on both raises, yet last still receives both; leaver removes itself during
		// the first raise and so is not called on the second.
		thrower.then = () => throw new InvalidOperationException("listener failed");
		leaver.then = () => EventManager.instance.RemoveListener<EnableBuildingEvent>(leaver.Enabled);
		EventManager.instance.AddListener<EnableBuildingEvent>(thrower.Enabled);
		EventManager.instance.AddListener<EnableBuildingEvent>(leaver.Enabled);
		EventManager.instance.AddListener<EnableBuildingEvent>(last.Enabled);
		EventManager.instance.Raise(new EnableBuildingEvent(1, "HUB"));
		EventManager.instance.Raise(new EnableBuildingEvent(2, "HUB"));
		EventManager.instance.RemoveListener<EnableBuildingEvent>(thrower.Enabled);
		EventManager.instance.RemoveListener<EnableBuildingEvent>(last.Enabled);
		Assert.Equal(2, thrower.calls);
		Assert.Equal(1, leaver.calls);
		Assert.Equal(2, last.calls);
	}

	[Fact]
	public void WaveAndKillCountersFollowTheWaveEvents()
	{
		Engine.Reset();
		// Collects error messages logged during the test; the list is asserted empty near the end.
		List<string> errors = CombatJobTests.Errors();
		WaveManager waveManager = new GameObject("WaveManager").AddComponent<WaveManager>();
		UIWaveCounter waveCounter = new GameObject("WaveCounter").AddComponent<UIWaveCounter>();
		waveCounter.txtWave = new GameObject("txtWave", typeof(RectTransform)).AddComponent<Text>();
		UIEnemyKillcountBar killBar = new GameObject("KillBar").AddComponent<UIEnemyKillcountBar>();
		killBar.txtMaxEnemies = new GameObject("txtMaxEnemies", typeof(RectTransform)).AddComponent<Text>();
		killBar.progressBar = new GameObject("progressBar", typeof(RectTransform)).AddComponent<Image>();

		// Wave 3 of 10 is shown as two coloured parts, the current wave and "/10".
		EventManager.instance.Raise(new SetWaveCountEvent(3, 10));
		// 19 plus the one enemy added by AddNewEnemyToMaxCount makes 20; five kills leave 15. The
		// bar width is 15 * 94 / 20 in integer arithmetic, so 1410 / 20 truncates to 70, with a
		// height of 14.
		waveManager.maxEnemies = 19;
		waveManager.AddNewEnemyToMaxCount();
		for (int i = 0; i < 5; i++)
			EventManager.instance.Raise(new KilledEvent(0, "RUNNER"));
		Assert.Equal("<color=#a0ffeb>3</color><color=#3c4646>/10</color>", waveCounter.txtWave.text);
		Assert.Equal("15", killBar.txtMaxEnemies.text);
		Assert.Equal(new Vector2(15 * 94 / 20, 14), killBar.progressBar.rectTransform.sizeDelta);

		// With its GameObject inactive, the counter ignores the next wave event and keeps showing
		// 3/10.
		waveCounter.gameObject.SetActive(false);
		EventManager.instance.Raise(new SetWaveCountEvent(4, 10));
		Assert.Equal("<color=#a0ffeb>3</color><color=#3c4646>/10</color>", waveCounter.txtWave.text);
		Assert.Empty(errors);
		Engine.Reset();
	}
}
