using System;
using UnityEngine;

/// <summary>
/// A spinner that, once shown, stays up at least minimumTime before its results are let through.
/// </summary>
public class LoadingIndicator : MonoBehaviour
{
	public float minimumTime = 0.5f;

	float shownAt;

	public void Show()
	{
		shownAt = Time.time;
		gameObject.SetActive(true);
	}

	public void Stop()
	{
		gameObject.SetActive(false);
	}

	public void EnsureShowedAtLeastSomeTime(Action action)
	{
		float left = shownAt + minimumTime - Time.time;
		if (left <= 0f)
		{
			action();
		}
		else
		{
			WorkerAction.WaitForSeconds(left, action);
		}
	}
}
