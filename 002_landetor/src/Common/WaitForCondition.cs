using System;
using UnityEngine;

namespace landetor.Common
{
	/// <summary>
	/// Yield instruction that keeps a coroutine waiting until the condition returns true. The
	/// condition is checked once a frame.
	/// </summary>
	public class WaitForCondition : CustomYieldInstruction
	{
		private readonly Func<bool> condition;

		public WaitForCondition(Func<bool> condition)
		{
			this.condition = condition;
		}

		public override bool keepWaiting
		{
			get { return !condition(); }
		}
	}
}
