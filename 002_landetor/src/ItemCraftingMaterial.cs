/*
 * Renders one item row in a crafting list, either as an expanded card or as a compact row, and
 * routes its two buttons back to the owner. Init does all the work: it stores the callbacks,
 * clears previously spawned icons, then fills only the chosen layout's widgets and hides the other
 * container. The expanded layout also lists where the item can be found and its equipment or
 * statue requirements. OnClick and OnCraft only forward the stored item id, and OnCraft picks
 * Apply over Craft when Init was given canApply.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using landetor;
using landetor.Menu;
using landetor.Content;
using landetor.Common;
using landetor.Game;
using landetor.UserProgress;

public class ItemCraftingMaterial : MonoBehaviour 
{
    public Button expandedCraftButton;
    public Text expandedCraftButtonText;

    public Button smallCraftButton;
    public Text smallCraftButtonText;
    
    public GameObject itemIconPrefab;
    public Transform smallItemIconContainer;
    public Transform expandedItemIconContainer;

    public GameObject smallContainer;
    public GameObject expandedContainer;

    public Transform expandedProgressGroup;
    public Image expandedProgressBar;
    public Text expandedProgressText;
    public Transform smallProgressGroup;
    public Image smallProgressBar;
    public Text smallProgressText;

    public Text materialsText;
    public Text itemName;
    public Text itemRarity;
    public Text itemType;
    public Text itemStats;
    public Text requiresText;
    public Text materialName;

    public Transform foundHereContainer;
    public GameObject locationIconPrefab;

    public delegate void OnClickMethod(string itemId);
    public delegate void OnCraftMethod(string itemId);
    OnClickMethod onClick;
    OnCraftMethod onCraft;
    VoidFunction onApply;
    /// <summary>
    /// Set from canApply in Init. It decides whether OnCraft calls onApply or onCraft.
    /// </summary>
    private bool applyMode = false;
    string itemId;

    public void Init(Item item, MenuSetup menuSetup, bool expanded, int cost, int available, int needed, bool showCrafting, float progress, string progressText, int playerLevel, bool canCraft, bool showProgress,
        bool canApply,
        OnClickMethod onClickMethod, OnCraftMethod onCraftMethod, ItemCraftingMenu.OnFindMethod onFindMethod, VoidFunction onApply, UserProgression userProgression
    )
    {
        onClick = onClickMethod;
        onCraft = onCraftMethod;
        this.onApply = onApply;
        this.applyMode = canApply;
        itemId = item.id;

        // Both containers are emptied on every Init, so re-initialising a reused row doesn't stack
        // icons. The progress groups are hidden here and re-enabled per layout from showProgress.
        RenderUtil.DestroyChildren(smallItemIconContainer);
        RenderUtil.DestroyChildren(expandedItemIconContainer);

        expandedProgressGroup.gameObject.SetActive(false);
        smallProgressGroup.gameObject.SetActive(false);

        if (expanded)
        {
            expandedContainer.SetActive(true);
            smallContainer.SetActive(false);

            ItemIcon itemIcon = RenderUtil.InstantiatePrefab<ItemIcon>(itemIconPrefab, expandedItemIconContainer);
            itemIcon.Init(item, menuSetup, true);
            // Apply overrides the crafting flags. With canApply true the button is shown and
            // clickable even if showCrafting and canCraft are false, and its label reads Apply.
            expandedCraftButton.interactable = canCraft || canApply;
            expandedCraftButton.gameObject.SetActive(showCrafting || canApply);
            expandedCraftButtonText.text = canApply ? "Apply" : "Craft";
            materialsText.gameObject.SetActive(showCrafting);

            RenderUtil.DestroyChildren(foundHereContainer);
            List<FindItemResult> results = new List<FindItemResult>();
            ItemFinder.FindLocationsWithItem(item.id, Globals.Get().universe.locations, results, userProgression);
            // At most four locations are shown; with six results only the first four get icons.
            for (int i = 0; i < results.Count && i < 4; i++){
                LocationIcon locationIcon = RenderUtil.InstantiatePrefab<LocationIcon>(locationIconPrefab, foundHereContainer);
                locationIcon.Init(results[i], onFindMethod);
            }

            this.itemName.text = item.GetDisplayName();
            this.itemName.color = menuSetup.GetRarityColor( item.rarity );
            this.itemRarity.text = "[" + item.rarity + "]";
            this.itemRarity.color =menuSetup.GetRarityColor( item.rarity );
            this.itemType.text = "[" + item.category + "]";
            this.itemStats.text = item.GetDisplayStats();

            var equipData = item.GetEquipmentData();
			var statueData = item.GetStatueData ();
            this.requiresText.text = string.Empty;
            if (equipData != null)
            {
                this.itemType.text += "\n[" + equipData.slot + "]";

                // The requirement is shown in red rich text when it is above the player level,
                // e.g. requirement 10 at level 8, and as plain text otherwise.
                if (equipData.levelRequirement > playerLevel) {
                    this.requiresText.text = "<color=red>Level: " + equipData.levelRequirement + "</color>";
                }
                else if (equipData.levelRequirement <= playerLevel) {
                    this.requiresText.text = "Level: " + equipData.levelRequirement;
                }
            }
			else if (item.category == ItemCategory.Statue && statueData != null)
            {
                this.itemType.text += "\n[" + statueData.slot + "]";
                this.requiresText.text = "Rank: " + statueData.requiresRank;
            }


            expandedProgressBar.fillAmount = progress;
            expandedProgressText.text = progressText;
                expandedProgressGroup.gameObject.SetActive(showProgress);
        }
        else
        {
            expandedContainer.SetActive(false);
            smallContainer.SetActive(true);
       
            ItemIcon itemIcon = RenderUtil.InstantiatePrefab<ItemIcon>(itemIconPrefab, smallItemIconContainer);
            itemIcon.Init(item, menuSetup, true);
            
            this.materialName.text = item.GetDisplayName();
            this.materialName.color =menuSetup.GetRarityColor( item.rarity );

            // && binds tighter than ||, so the button is visible when crafting is possible without
            // progress or when applying, but clickable only in the first case. For example,
            // canApply true with showProgress true gives a visible Apply button that can't be
            // pressed.
            smallCraftButton.interactable = !showProgress && canCraft;
            smallCraftButton.gameObject.SetActive(!showProgress && canCraft || canApply);
            smallCraftButtonText.text = canApply ? "Apply" : "Craft";

            // OnClick calls onClick without a null check, so with no handler the container's Image
            // and Button are turned off.
            if (onClickMethod == null)
            {
                smallContainer.GetComponent<Image>().enabled = false;
                smallContainer.GetComponent<Button>().interactable = false;
            }

            smallProgressBar.fillAmount = progress;
            smallProgressText.text = progressText;
            smallProgressGroup.gameObject.SetActive(showProgress);
        }
    }

    /// <summary>
    /// Passes the id saved by the last Init.
    /// </summary>
    public void OnClick()
    {
        onClick(itemId);
    }

    public void OnCraft()
    {
        if (applyMode)
        {
            onApply();
        }
        else
        {
            onCraft(itemId);
        }
    }
}
