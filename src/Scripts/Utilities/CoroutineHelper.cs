using UnityEngine;

public static class CoroutineHelper
{
	// A wait in real time, unaffected by the game speed (Time.timeScale).
	public static WaitForSecondsRealtime WaitForActualSeconds(float _time)
	{
		return new WaitForSecondsRealtime(_time);
	}
}
