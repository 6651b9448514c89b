// Stand-in for the UniversalMediaPlayer asset (video player; no decoding or output): a played video lasts Length ms
// of unscaled time (0 = ends on the next frame), then loops or stops and calls the EndReached listeners.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UniversalMediaPlayer : MonoBehaviour
{
	public string Path = "";
	public bool AutoPlay;
	public bool Loop;
	public float Volume = 100f;
	public long Length;
	readonly List<UnityAction> endReached = new List<UnityAction>();
	float elapsed;

	public bool IsPlaying { get; private set; }
	public void Play() { this.IsPlaying = true; }
	public void Pause() { this.IsPlaying = false; }
	public void Stop() { this.IsPlaying = false; this.elapsed = 0f; }
	public void AddEndReachedEvent(UnityAction action) { this.endReached.Add(action); }

	void Start() { if (this.AutoPlay) this.Play(); }

	void Update()
	{
		if (!this.IsPlaying || (this.elapsed += Time.unscaledDeltaTime * 1000f) < this.Length) return;
		this.elapsed = 0f;
		if (this.Loop) return;
		this.IsPlaying = false;
		foreach (UnityAction a in this.endReached.ToArray()) a();
	}
}
