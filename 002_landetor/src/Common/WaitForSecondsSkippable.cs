using System;
using landetor.Menu;
using UnityEngine;

namespace landetor.Common
{
	/// <summary>
	/// Waits the given scaled time like WaitForSeconds, but ends at once when skip returns true,
	/// for example when the player fast-forwards a sequence.
	/// </summary>
	public class WaitForSecondsSkippable : CustomYieldInstruction
	{
		private readonly float endTime;
		private readonly Func<bool> skip;

		public WaitForSecondsSkippable(float seconds, Func<bool> skip)
		{
			endTime = Time.time + seconds;
			this.skip = skip;
		}

		public WaitForSecondsSkippable(float seconds, FastForwardController fastForwardController)
			: this(seconds, fastForwardController.ShouldFastForward)
		{
		}

		public override bool keepWaiting
		{
			get { return Time.time < endTime && !skip(); }
		}
	}
}
