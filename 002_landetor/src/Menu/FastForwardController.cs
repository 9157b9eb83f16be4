/*
 * Tracks a fast-forward flag plus an override that holds it on; while the override is set,
 * FastForward and Stop are ignored. ShouldFastForward is a poll that fires onFastForward again on
 * every call while either flag is set.
 */
namespace landetor.Menu
{
	public class FastForwardController {
		private bool fastForward;
		private bool overrideFastForward;

		private readonly VoidFunction onFastForward;
		private readonly VoidFunction onStop;

		public FastForwardController(VoidFunction onFastForward, VoidFunction onStop) {
			this.onFastForward = onFastForward;
			this.onStop = onStop;
		}

		public void FastForward() {
			if (!overrideFastForward) {
				this.fastForward = true;
				onFastForward();
			}
		}
		
		public void Stop() {
			if (!overrideFastForward) {
				this.fastForward = false;
				onStop();
			}
		}

		public bool ShouldFastForward() {
			if (overrideFastForward || fastForward) {
				onFastForward();
			}
			return (overrideFastForward || fastForward);
		}
		
		public void OverrideFastForward(bool enable) {
			// Turning the override on fires onFastForward only if fast-forward was not already
			// running. Turning it off always clears the flag and fires onStop.
			if (enable && !fastForward) {
				onFastForward();
			}
			else if(!enable) {
				this.fastForward = false;
				onStop();
			}
			this.overrideFastForward = enable;
		}
	}
}
