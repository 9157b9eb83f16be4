/*
 * One row of the bounty list. Init fills in the villain header, portrait, level, encounter icon,
 * reward grid and enemy unit cards, and switches the completed, locked and play visuals from the
 * BountyState. The play button hands the bounty to the onPlay delegate supplied by the owner. The
 * owner uses SetShowContent to hide the row's content while it is scrolled out of view.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using landetor.Content;
using landetor.UserProgress;
using landetor.Game;
using landetor.Common;
using landetor.UserProgress.Data;
using landetor.Assets.Source.Server;
using TeltaRex.Core.Logging;

namespace landetor.Menu
{
    public class BountyElement : MonoBehaviour
    {
        public delegate void OnQuestGo(Quest quest);
        public delegate void OnQuestComplete(Quest quest, bool cheat);
        public delegate void BountyFunction(Bounty bounty);

        public Text header;
        public Image portrait;
        public Text xpText;
        public Transform lootGrid;

        public GameObject completed;
        public GameObject locked;
        public GameObject active;
        public GameObject activeBg;

        public Text levelText;

        public Image encounterIcon;

        public GameObject playButton;

        public GameObject claimSpinner;

        public GameObject noConnection;

        public GameObject content;

        public FilteredUnitView unitCards;
        private BountyState bounty;

        private BountyFunction onPlay;

        /// <summary>
        /// Starting at -1 makes the first PopulateReward write the XP label, unless the reward's xp
        /// is itself -1.
        /// </summary>
        private int xp = -1;

        /// <summary>
        /// Always returns false, so the owning menu's tutorial checks never block on this row.
        /// </summary>
        public bool TutorialActive()
        {
            return false;
        }
        
        public void Init(BountyState bounty, 
            UserProgression userProgression, Settings settings,
            MenuSetup menuSetup, Universe universe,
            MenuSystems menuSystems, BountyFunction onPlay)
        {
            this.onPlay = onPlay;
            this.bounty = bounty;
            this.header.text = bounty.bounty.villain.title;
            this.portrait.sprite = bounty.bounty.villain.portrait;
            levelText.text = bounty.bounty.GetVillainEntry().level.ToString();

            // Only logged; the encounter icon is skipped when the encounter is missing.
            if (bounty.bounty.encounter == null)
            {
                SPLogger.LogError("Villain" + bounty.bounty.villain.title + " has a null encounter, plz fix");
            }
            else if (bounty.bounty.encounter.GetExperimentLevel().icon != null)
            {
                encounterIcon.sprite = bounty.bounty.encounter.GetExperimentLevel().icon;
            }

            unitCards.Init(menuSetup);
            PopulateReward(menuSetup, menuSystems);
            PopulateUnitCards();

            bool isCompleted = bounty.completed;

            // The play button is optional and checked for null, while the other objects are used
            // directly.
            if (playButton)
            {
                playButton.SetActive(!isCompleted);
            }
            this.completed.SetActive(isCompleted);

            activeBg.SetActive(!isCompleted);
            // The locked overlay shows only for bounties that are locked and not completed; a
            // completed, locked bounty shows none.
            locked.SetActive(!isCompleted && bounty.locked);
        }
        
        private void PopulateUnitCards()
        {
            VillainEntry villainEntry = bounty.bounty.GetVillainEntry();
            unitCards.Populate(bounty.bounty.villain.unitSetup, false, true, false, null, null, villainEntry.unitConfig, true);
        }

        private void PopulateReward(MenuSetup menuSetup, MenuSystems menuSystems)
        {
            var item1 = new Dictionary<Item, int>();
            var item2 = new Dictionary<Item, int>();

            // The preview splits into two dictionaries. Both go into the same grid, first
            // dictionary first.
            UIUtils.GetLootPreview(this.bounty.bounty.GetVillainEntry().reward, item1, item2);

            // Old icons are removed before the new ones are added.
            RenderUtil.DestroyChildren(lootGrid);
            
            foreach (var itemCount in item1)
                UIUtils.AddItemToGrid(menuSetup, lootGrid, itemCount.Key, itemCount.Value, menuSystems.ItemCardPopup, false, false);
            foreach (var itemCount in item2)
                UIUtils.AddItemToGrid(menuSetup, lootGrid, itemCount.Key, itemCount.Value, menuSystems.ItemCardPopup, false, false);

            // The label is rewritten only when the xp value changes.
            if (xp != this.bounty.bounty.GetVillainEntry().reward.xp)
            {
                xp = this.bounty.bounty.GetVillainEntry().reward.xp;
                xpText.text = xp + " XP";
            }
        }

        public void Update()
        {
        }

        public void OnPlayButton()
        {
            // Forwards the bounty to the delegate given in Init.
            onPlay(bounty.bounty);
        }

        public void SetShowContent(bool showContent)
        {
            content.SetActive(showContent);
        }
    }

}
