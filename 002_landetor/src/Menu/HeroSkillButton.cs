using System.Collections.Generic;
using landetor.Game.Skills;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu
{
	/// <summary>
	/// Mana-cost button for a hero skill. Init reads the icon and mana cost of one skill rank;
	/// SetMana then fills the golden and purple progress images, switches between active and
	/// inactive backgrounds, and places two delimiter markers at one and two casts' worth of mana
	/// along the bar.
	/// </summary>
	public class HeroSkillButton : MonoBehaviour
	{
		public Image icon;

		public List<Image> goldenProgress;
		public List<Image> purpleProgress;

		public GameObject activeBase;
		public GameObject inactiveBase;

		public Button button;

        public GameObject delimiter1;
        public GameObject delimiter2;
        public float delimiterYMin;
        public float delimiterYMax;

		private int cost;

		public void Init(SkillDefinition skill, int rank)
		{
			icon.sprite = skill.skillRanks[rank].metadata.icon;
			cost = skill.skillRanks[rank].manaCost;
		}

		public void SetMana(int mana, int max)
		{
			// Zero or negative delta means enough mana to cast.
			int delta = cost - mana;

			bool canCast = delta <= 0;

			// With cost 30, mana 50 and max 100, golden fills 0.5 and purple 0.2, the mana left
			// after casting; with mana 20, golden is 0 and purple 0.2.
			float goldenAmount = canCast ? (float)mana / max : 0.0f;
			float purpleAmount = canCast ? (float)(mana - cost) / max : (float)mana / max;

			for (int i = 0; i < goldenProgress.Count; i++) {
				goldenProgress[i].fillAmount = goldenAmount;
			}

			for (int i = 0; i < purpleProgress.Count; i++) {
				purpleProgress[i].fillAmount = purpleAmount;
			}

			activeBase.SetActive(canCast);
			inactiveBase.SetActive(!canCast);

            // Markers sit at cost/max and 2*cost/max, so cost 30 and max 100 gives 0.3 and 0.6; a
            // marker hides once it would pass the end of the bar.
            float delimiter1amount = (float)cost / max;
            float delimiter2amount = ((cost*2) / (float)max);

            delimiter1.SetActive(delimiter1amount <= 1);
            delimiter2.SetActive(delimiter2amount <= 1);

            // Positions are interpolated between delimiterYMin and delimiterYMax, so 0.3 puts the
            // marker 30% of the way up.
            delimiter1.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, delimiterYMin + delimiter1amount * (delimiterYMax - delimiterYMin));
            delimiter2.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, delimiterYMin + delimiter2amount * (delimiterYMax - delimiterYMin));
		}
	}
}
