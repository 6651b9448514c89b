using System.Collections;
using UnityEngine;

// Runs a coroutine on its owner and keeps the last value it yielded (its result) once it is done.
public class CoroutineWithData
{
	public Coroutine coroutine;
	public object result;
	private IEnumerator target;

	public CoroutineWithData(MonoBehaviour _owner, IEnumerator _target)
	{
		this.target = _target;
		this.coroutine = _owner.StartCoroutine(this.Run());
	}

	private IEnumerator Run()
	{
		while (this.target.MoveNext())
		{
			this.result = this.target.Current;
			yield return this.result;
		}
	}
}
