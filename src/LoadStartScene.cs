using System.Collections;
using UnityEngine;

public class LoadStartScene : MonoBehaviour
{
	private IEnumerator Start()
	{
		// Preloads build index 1 but holds activation until IntroDone.
		this.aop = Application.LoadLevelAsync(1);
		this.aop.allowSceneActivation = false;
		while (this.aop.progress < 0.9f)
		{
			yield return null;
		}
		yield break;
	}

	public void IntroDone()
	{
		this.aop.allowSceneActivation = true;
	}

	public void LateUpdate()
	{
		// Escape skips the intro by stopping the video and activating the preloaded scene.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			this.ump.Stop();
			this.IntroDone();
		}
	}

	public UniversalMediaPlayer ump;

	private AsyncOperation aop;
}
