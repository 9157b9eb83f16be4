/*
 * Shows hero level and XP as circular fills with an optional "current/max XP" label. Each setter
 * compares with cached values and only writes to the UI when something changed; the caches start
 * at -1 so the first real call always writes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu
{
	public class HeroXpCircle : MonoBehaviour
	{
		public Image oldXpCircle;
		public Image newXpCircle;
		public Text levelText;
		public Text xpText;

		int level = -1;
		int newXp = -1;
		int maxXp = -1;
		int oldXp = -1;
		int oldMaxXp = -1;

		public void SetXp(int newXp, int maxXp)
		{
			if (this.newXp != newXp || this.maxXp != maxXp) {
				this.newXp = newXp;
				this.maxXp = maxXp;

				if (xpText) {
					xpText.text = newXp + "/" + maxXp + " XP";
				}

				// Fill is the XP fraction within the level, for example 50 of 200 gives 0.25.
				newXpCircle.fillAmount = (float)newXp / (float)maxXp;
			}
		}

		public void SetOldXp(int oldXp, int maxXp)
		{
			if (this.oldXp != oldXp || this.oldMaxXp != maxXp) {
				this.oldXp = oldXp;
				this.oldMaxXp = maxXp;
				oldXpCircle.fillAmount = (float)oldXp / (float)maxXp;
			}
		}

		public void SetLevel(int level)
		{
			if (this.level != level) {
				this.level = level;
				levelText.text = level.ToString();
			}
		}
	}
}
