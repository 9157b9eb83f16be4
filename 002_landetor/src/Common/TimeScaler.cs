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

		private readonly Tween baseScale = new Tween();
		private readonly Tween fastForward = new Tween();

		private float slowMoFactor = 1f;
		private float slowMoDuration;
		private float slowMoTime;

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
			baseScale.To(scale, 0);
			slowMoDuration = 0;
			fastForward.To(1f, 0);
			Apply();
		}

		/// <summary>
		/// Eases the base scale from its current value to target over duration real seconds.
		/// </summary>
		public void TweenTo(float target, float duration)
		{
			baseScale.To(target, duration);
			Apply();
		}

		/// <summary>
		/// Drops to factor at once and holds it for duration real seconds.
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
			fastForward.To(speed, duration);
			Apply();
		}

		private void Update()
		{
			float deltaTime = Time.unscaledDeltaTime;
			baseScale.Step(deltaTime);
			fastForward.Step(deltaTime);

			if (slowMoDuration > 0)
			{
				slowMoTime += deltaTime;
				if (slowMoTime >= slowMoDuration)
				{
					slowMoDuration = 0;
				}
			}

			Apply();
		}

		private void Apply()
		{
			float slowMo = slowMoDuration > 0 ? slowMoFactor : 1f;
			Time.timeScale = Mathf.Max(0f, baseScale.value * slowMo * fastForward.value);
		}

		/// <summary>
		/// A factor eased from its current value to a target over a number of real seconds.
		/// </summary>
		private class Tween
		{
			public float value = 1f;
			private float from = 1f;
			private float target = 1f;
			private float duration;
			private float time;

			public void To(float newTarget, float newDuration)
			{
				from = value;
				target = newTarget;
				duration = newDuration;
				time = 0;
				if (newDuration <= 0)
				{
					value = newTarget;
				}
			}

			public void Step(float deltaTime)
			{
				if (duration <= 0)
				{
					return;
				}
				time += deltaTime;
				value = Mathf.Lerp(from, target, time / duration);
				if (time >= duration)
				{
					duration = 0;
				}
			}
		}
	}
}
