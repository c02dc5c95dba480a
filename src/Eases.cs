using System;

// The easing curves the animations use (see Eases.GetEase).
public enum EaseType
{
	EaseLinear,
	EaseInOutQuad,
	EaseInOutCubic,
	EaseInOutSinus
}

/// <summary>
/// Maps a normalized time 0..1 onto the eased progress 0..1.
/// </summary>
public static class Eases
{
	public static float GetEase(float t, EaseType ease)
	{
		switch (ease)
		{
			case EaseType.EaseInOutQuad:
				return t < 0.5f ? 2f * t * t : 1f - (-2f * t + 2f) * (-2f * t + 2f) / 2f;
			case EaseType.EaseInOutCubic:
				return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
			case EaseType.EaseInOutSinus:
				return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
			default:
				return t;
		}
	}
}
