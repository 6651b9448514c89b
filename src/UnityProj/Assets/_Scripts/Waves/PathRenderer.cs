using System.Collections.Generic;
using UnityEngine;

// Draws a spawner's path (this object, then its waypoint children, each point moved by its offset) with a line:
// bright while enemies walk it, dim while a group waits, hidden when the spawner is done; wider for stronger groups.
public class PathRenderer : MonoBehaviour
{
	public LineRenderer lr;
	public List<Vector3> offsets = new List<Vector3>();
	public bool isActive;
	public bool visibilityOverride;
	public float width = 1f;
	public float widthPerStrength = 0.1f;
	public Color activeColor = new Color(1f, 0.3f, 0.2f, 1f);
	public Color inactiveColor = new Color(1f, 1f, 1f, 0.3f);

	private bool isOverwrite;
	private float strength;

	void Awake()
	{
		if (this.lr == null)
		{
			this.lr = this.GetComponent<LineRenderer>();
		}
	}

	public void RenderPath()
	{
		this.lr.positionCount = this.transform.childCount + 1;
		this.lr.SetPosition(0, this.transform.position + this.Offset(0));

		for (int i = 0; i < this.transform.childCount; i++)
		{
			this.lr.SetPosition(i + 1, this.transform.GetChild(i).position + this.Offset(i + 1));
		}

		this.Show(this.isActive);
	}

	public void SetActive(bool _active)
	{
		this.isActive = _active;
		if (!this.isOverwrite)
		{
			this.Show(_active);
		}
	}

	public void SetDeactive()
	{
		this.isActive = false;
		if (!this.isOverwrite)
		{
			this.lr.enabled = false;
		}
	}

	public void SetActiveOverwrite(bool _active)
	{
		this.isOverwrite = true;
		this.Show(_active);
	}

	// Ends an overwrite: the path shows its own state again.
	public void DisablePathRenderer(bool _active)
	{
		this.isOverwrite = false;
		this.isActive = _active;
		if (_active)
		{
			this.Show(true);
		}
		else
		{
			this.lr.enabled = false;
		}
	}

	public void SetDifficultyWidth(float _strength)
	{
		this.strength = _strength;
		this.UpdateWidth();
	}

	// An enemy of the group on this path was killed: the path gets thinner.
	public void RemovePointsFromPathWidth(string _id)
	{
		this.strength = Mathf.Max(0f, this.strength - 1f);
		this.UpdateWidth();
	}

	private void Show(bool _active)
	{
		this.lr.enabled = !this.visibilityOverride;
		this.lr.material.color = _active ? this.activeColor : this.inactiveColor;
	}

	private void UpdateWidth()
	{
		this.lr.widthCurve = new AnimationCurve(new Keyframe(0f, this.width * (1f + this.strength * this.widthPerStrength)));
	}

	private Vector3 Offset(int _index)
	{
		return _index < this.offsets.Count ? this.offsets[_index] : Vector3.zero;
	}
}
