using UnityEngine;

namespace landetor.Common
{
	/// <summary>
	/// Owns Time.timeScale. Three parts are multiplied together: the base scale (SetTimeScale,
	/// TweenTo), a slow-motion sequence and a fast-forward factor, so a slow motion started during
	/// a fast-forwarded intro does not undo the fast-forward. All easing runs on unscaled time, so
	/// it is not slowed by the scale it changes. Created on first use and kept across scene loads.
	/// </summary>
	public class TimeScaler : MonoBehaviour
	{
		private static TimeScaler timeScaler;

		private float baseScale = 1f;
		private float tweenFrom = 1f;
		private float tweenTarget = 1f;
		private float tweenDuration;
		private float tweenTime;

		private float slowMoFactor = 1f;
		private float slowMoDuration;
		private float slowMoTime;

		private float fastForward = 1f;
		private float fastForwardFrom = 1f;
		private float fastForwardTarget = 1f;
		private float fastForwardDuration;
		private float fastForwardTime;

		public static TimeScaler Get()
		{
			if (!timeScaler)
			{
				GameObject go = new GameObject("TimeScaler");
				DontDestroyOnLoad(go);
				timeScaler = go.AddComponent<TimeScaler>();
			}
			return timeScaler;
		}

		/// <summary>
		/// Sets the scale at once and ends any tween, slow motion and fast-forward.
		/// </summary>
		public void SetTimeScale(float scale)
		{
			baseScale = scale;
			tweenTarget = scale;
			tweenDuration = 0;
			slowMoDuration = 0;
			fastForward = 1f;
			fastForwardTarget = 1f;
			fastForwardDuration = 0;
			Apply();
		}

		/// <summary>
		/// Eases the base scale from its current value to target over duration real seconds.
		/// </summary>
		public void TweenTo(float target, float duration)
		{
			tweenFrom = baseScale;
			tweenTarget = target;
			tweenDuration = duration;
			tweenTime = 0;
			if (duration <= 0)
			{
				baseScale = target;
			}
			Apply();
		}

		/// <summary>
		/// Drops to factor at once, holds it and eases back to normal over the last quarter of
		/// duration real seconds.
		/// </summary>
		public void StartSlowMoSequence(float factor, float duration)
		{
			slowMoFactor = factor;
			slowMoDuration = duration;
			slowMoTime = 0;
			Apply();
		}

		/// <summary>
		/// Eases the fast-forward factor to speed over duration real seconds; FastForward(1f, 1f)
		/// returns to normal speed.
		/// </summary>
		public void FastForward(float speed, float duration)
		{
			fastForwardFrom = fastForward;
			fastForwardTarget = speed;
			fastForwardDuration = duration;
			fastForwardTime = 0;
			if (duration <= 0)
			{
				fastForward = speed;
			}
			Apply();
		}

		private void Update()
		{
			float deltaTime = Time.unscaledDeltaTime;

			if (tweenDuration > 0)
			{
				tweenTime += deltaTime;
				baseScale = Mathf.Lerp(tweenFrom, tweenTarget, tweenTime / tweenDuration);
				if (tweenTime >= tweenDuration)
				{
					tweenDuration = 0;
				}
			}

			if (slowMoDuration > 0)
			{
				slowMoTime += deltaTime;
				if (slowMoTime >= slowMoDuration)
				{
					slowMoDuration = 0;
				}
			}

			if (fastForwardDuration > 0)
			{
				fastForwardTime += deltaTime;
				fastForward = Mathf.Lerp(fastForwardFrom, fastForwardTarget, fastForwardTime / fastForwardDuration);
				if (fastForwardTime >= fastForwardDuration)
				{
					fastForwardDuration = 0;
				}
			}

			Apply();
		}

		private float GetSlowMo()
		{
			if (slowMoDuration <= 0)
			{
				return 1f;
			}
			float easeOutStart = slowMoDuration * 0.75f;
			if (slowMoTime <= easeOutStart)
			{
				return slowMoFactor;
			}
			return Mathf.Lerp(slowMoFactor, 1f, (slowMoTime - easeOutStart) / (slowMoDuration - easeOutStart));
		}

		private void Apply()
		{
			Time.timeScale = Mathf.Max(0f, baseScale * GetSlowMo() * fastForward);
		}
	}
}
