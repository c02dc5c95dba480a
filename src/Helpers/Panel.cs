using System;
using UnityEngine;
using UI;

namespace Helpers
{
	/// <summary>
	/// Switches a screen's panel on and fades it in, or fades it out and switches it off.
	/// </summary>
	public static class Panel
	{
		const float fadeDuration = 0.3f;

		public static void TurnOn(UIPanel panel, Action onDone, Action<float> step)
		{
			panel.gameObject.SetActive(true);
			panel.alpha = 0f;
			Fade(panel, 0f, 1f, step, onDone);
		}

		public static void TurnOnNow(UIPanel panel, Action onDone)
		{
			panel.gameObject.SetActive(true);
			panel.alpha = 1f;
			if (onDone != null) onDone();
		}

		public static void TurnOff(UIPanel panel, Action onDone, Action<float> step)
		{
			Fade(panel, panel.alpha, 0f, step, () =>
			{
				panel.gameObject.SetActive(false);
				if (onDone != null) onDone();
			});
		}

		public static void TurnOffNow(UIPanel panel, Action onDone)
		{
			panel.gameObject.SetActive(false);
			if (onDone != null) onDone();
		}

		public static void SetColliders(UIPanel panel, bool enabled)
		{
			foreach (Collider c in panel.GetComponentsInChildren<Collider>(true))
			{
				c.enabled = enabled;
			}
		}

		static void Fade(UIPanel panel, float from, float to, Action<float> step, Action onDone)
		{
			UIAnimationControl.BasicAnimation(fadeDuration, from, to, EaseType.EaseInOutQuad, (t, v) =>
			{
				panel.alpha = v;
				if (step != null) step(v);
			}, onDone);
		}
	}

	public static class ArrayExtensions
	{
		/// <summary>
		/// Fisher-Yates shuffle in place, drawn from UnityEngine.Random so a set seed repeats it.
		/// </summary>
		public static void Shuffle<T>(this T[] array)
		{
			for (int i = array.Length - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T tmp = array[i];
				array[i] = array[j];
				array[j] = tmp;
			}
		}
	}
}
