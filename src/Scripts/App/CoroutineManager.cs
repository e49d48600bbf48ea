using System;
using System.Collections;

using UnityEngine;

/// <summary>
/// Runs coroutines for code that has no MonoBehaviour of its own; kept across scene loads.
/// </summary>
public class CoroutineManager : MonoBehaviour
{
	private static CoroutineManager instance;

	////////////////////
	// INIT METHODS
	////////////////////

	/// <summary>
	/// The one instance; created on a new GameObject "CoroutineManager" on first use.
	/// </summary>
	public static CoroutineManager Instance
	{
		get
		{
			if (CoroutineManager.instance == null)
			{
				new GameObject("CoroutineManager").AddComponent<CoroutineManager>();
			}

			return CoroutineManager.instance;
		}
	}

	private void Awake()
	{
		CoroutineManager.instance = this;
		DontDestroyOnLoad(this.gameObject);
	}

	////////////////////
	// COROUTINE METHODS
	////////////////////

	public Coroutine ExternalStartCoroutine(IEnumerator routine)
	{
		return this.StartCoroutine(routine);
	}

	public void ExternalStopCoroutine(Coroutine routine)
	{
		this.StopCoroutine(routine);
	}

	public void ExternalStopAllCoroutines()
	{
		this.StopAllCoroutines();
	}

	/// <summary>
	/// Calls the action after the given seconds of scaled time.
	/// </summary>
	public Coroutine DelayCall(Action action, float delaySeconds)
	{
		return this.StartCoroutine(this.DelayedCall(action, delaySeconds));
	}

	/// <summary>
	/// Calls the action with the argument after the given seconds of scaled time.
	/// </summary>
	public Coroutine DelayCall<T>(Action<T> action, float delaySeconds, T arg)
	{
		return this.StartCoroutine(this.DelayedCall(() => action(arg), delaySeconds));
	}

	private IEnumerator DelayedCall(Action action, float delaySeconds)
	{
		yield return new WaitForSeconds(delaySeconds);
		action();
	}
}
