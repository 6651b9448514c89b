/*
 * Drives a material's emission colour every frame from a ping-pong brightness. The ceiling is
 * either fixed or re-rolled every 0.2 s, and the shader flag chooses which colour property is
 * written.
 */
using UnityEngine;

public class EmissiveFlicker : MonoBehaviour
{
	public Material mat;
	public Renderer go;
	public float min;
	public float max;
	public float speed;
	public Color color;

	public bool unityStandardShader = false;
    private float maxF = 0;
	private float nextTime = 0;
	private float pauseTime = 0;
	private float randomStartOffset = 0;
	private float time = 0;

	public enum FlickerType
	{
		random,
		yoyo
	}
	public FlickerType flickerType;

	// Used for initialization
	void Start()
	{
		if (mat == null)
		{
			mat = go.material;
		}

		// A random offset of 0 to 2 s keeps several flickering objects from pulsing in step.
		randomStartOffset = Random.Range(0f, 2f);
	}

	void LateUpdate()
	{
		float _value = 0.0f;
		time = Time.time + randomStartOffset;

		if (flickerType == FlickerType.random)
		{

			_value = min + Mathf.PingPong(time * speed, maxF);
		}
		else
		{
			// PingPong runs from 0 up to its length, so the value spans min to min+max; for
			// example, min 0.5 and max 2 give 0.5 to 2.5.
			_value = min + Mathf.PingPong(time * speed, max);
		}

		Color _newColor = color;
		Color _newColor2 = _newColor * Mathf.LinearToGammaSpace(_value);
		if (unityStandardShader)
		{
			mat.SetColor("_EmissionColor", _newColor2);
		}
		else
		{
			mat.SetColor("_EmissiveColor", _newColor2);
		}

		if (time > nextTime + 0.2f)
		{
			nextTime = time;

			if (flickerType == FlickerType.random)
			{
				// Random mode picks a new ping-pong ceiling between min and max every 0.2 s of
				// offset time.
				maxF = Random.Range(min, max);
			}

		}
	}

}
