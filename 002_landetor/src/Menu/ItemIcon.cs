/*
 * Draws one item slot in a menu, from either the item's 3D prefab on the UI layer or its sprites.
 * Around the picture it sets a rarity frame, an amount label, rarity ornaments and an optional
 * shard progress bar. One Init fills the slot from an Item; the other fills it from a bare sprite
 * or UI prefab and leaves no item. Update pulses the outline alphas and rescales the model to the
 * icon's width each frame. Callers toggle selection, red dot, rotation, lock state and click
 * listeners after Init.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using landetor.Content;
using landetor.UserProgress;
using landetor.Common;
using System.Collections.Generic;
using landetor.Scripts;

namespace landetor.Menu
{
	public class ItemIcon : MonoBehaviour
	{
		public GameObject iconModelRoot;
		public GameObject modelScale;
		public Image icon;
		public Image icon2;
		public Image frame;
		public Image frameOutline;
		public Transform uiIconRoot;
		public Button button;
		public Text amountText;
		public GameObject highlight;
		public Outline outline;
		public GameObject lockIcon;
		public GameObject selection;
		public Toggle toggle;
		public GameObject check;
		public GameObject redDotContainer;
		public UnitProgressBar unitProgressBar;
		public Image progressImage;
		public Vector3 iconModelStartRotation;
		public float	iconModelRotationSpeed;
		public List<Image> ornaments;

		/// <summary>
		/// Null after the sprite overload of Init; GetItem, item cards and EnableRedDot then see no
		/// item.
		/// </summary>
		Item item;
		bool isAnimating = false;
		MenuSetup menuSetup;

		public void Init (Item item, MenuSetup menuSetup, bool useFrame = true, int amount = 0)
		{
			this.item = item;
			this.menuSetup = menuSetup;

			if (item != null) {
				// An item prefab wins over sprites: the model goes under modelScale and both
				// sprite images are hidden.
				if (item.prefab) {
					GameObject goPrefab = Instantiate (item.prefab);
					goPrefab.transform.SetParent (modelScale.transform, false);
					RenderUtil.SetLayerRecursive (goPrefab, LayerMask.NameToLayer ("UI"));

					icon.gameObject.SetActive (false);
					if (icon2) {
						icon2.gameObject.SetActive (false);
					}
				} else {
					icon.sprite = item.icon;
					if (icon2) {
						icon2.sprite = item.icon2;
						// The second sprite image shows only when the item has a second sprite.
						icon2.gameObject.SetActive (item.icon2 != null);
					}
				}
			} else {
				icon.sprite = null;
				if (icon2) {
					icon2.sprite = null;
					icon2.gameObject.SetActive (false);
				}
			}
			// The frame is shown only when useFrame is set; its rarity color is assigned below.
			if (frame) {
				frame.gameObject.SetActive (useFrame);
			}

			if ((item != null) && (frame != null)) {
				frame.color = menuSetup.GetRarityColor (item.rarity);
			}

			if (amountText) {
				// An amount of 0 or 1 leaves the label empty.
				amountText.text = (amount > 1 ? amount.ToString () : string.Empty);
			}

			if ((item != null) && (item.category == ItemCategory.CreatureStone && unitProgressBar)) {
				unitProgressBar.Init (menuSetup, item.GetSummoningStoneData ().unlocks.data.element);

			}
			UIUtils.InheritSortingLayer (gameObject, false);
			// Init ends deselected; Deselect uses frameOutline without a null check, so it must be
			// assigned.
			Deselect ();
			UpdateRarity ();
		}

		public void Init (Sprite sprite, GameObject uiPrefab = null, int amount = 0)
		{
			item = null;

			if (uiPrefab != null) {
				// Old children of uiIconRoot are destroyed first, so repeated calls do not stack
				// UI prefabs.
				RenderUtil.DestroyChildren (uiIconRoot);
				GameObject prefab = Instantiate (uiPrefab);
				prefab.transform.SetParent (uiIconRoot, false);
				RenderUtil.SetLayerRecursive (prefab, LayerMask.NameToLayer ("UI"));
				uiIconRoot.gameObject.SetActive (true);
				icon.sprite = null;
				icon.gameObject.SetActive (false);
				if (icon2) {
					icon2.sprite = null;
					icon2.gameObject.SetActive (false);
				}
			} else {
				icon.sprite = sprite;
				if (icon2) {
					icon2.sprite = null;
					icon2.gameObject.SetActive (false);
				}
			}

			if (frame)
				frame.gameObject.SetActive (false);

			if (amountText)
				amountText.text = (amount > 1 ? amount.ToString () : string.Empty);

			Deselect ();
		}

		public void InitItemCard (ItemCard itemCard)
		{
			AddButtonListener (
				() => {
					// The handler reads the item field when clicked, so a later Init changes which
					// item the card shows. Listeners added through AddButtonListener accumulate.
					itemCard.Show (item, GetComponent<RectTransform> ());
				}
			);
		}

		public Item GetItem ()
		{
			return item;
		}

		public void Select ()
		{
			// Select needs selection assigned, while Deselect tolerates it being missing.
			selection.SetActive (true);
			frameOutline.gameObject.SetActive (true);
		}

		public void Deselect ()
		{
			if (selection) {
				selection.SetActive (false);
			}
			frameOutline.gameObject.SetActive (false);
		}

		public void Update ()
		{
			if (outline && outline.enabled) {
				// Alpha = sin(10t) * 0.4 + 0.6 swings between 0.2 and 1.0 about every 0.63
				// seconds. These checks test the components' enabled flags, not whether their
				// objects are active.
				var color = new Color (1f, 1, 1, Mathf.Sin (Time.time * 10) * 0.4f + 0.6f);
				outline.effectColor = color;
			}

			if (frameOutline && frameOutline.enabled) {
				frameOutline.color = new Color (1f, 1, 1, Mathf.Sin (Time.time * 10) * 0.4f + 0.6f);
			}

			if (modelScale) {
				// The model is sized for a 150-unit-wide icon: a 75-wide icon gives scale 0.5.
				var scale = GetComponent<RectTransform> ().rect.width / 150f;
				modelScale.transform.GetComponent<RectTransform> ().localScale = new Vector3 (scale, scale, scale);
			}
		}

		void UpdateRarity ()
		{
			// Every ornament is hidden first. Only creature stones show one: the index is the
			// rarity's integer value, out-of-range indexes are skipped, and the material comes
			// from the stone's element.
			if (ornaments != null && item != null) {
				for (int i = 0; i < ornaments.Count; i++) {
					ornaments [i].gameObject.SetActive (false);
				}
				if (item.category == ItemCategory.CreatureStone) {

					if (ornaments.Count > (int)item.rarity) {
						ornaments [(int)item.rarity].gameObject.SetActive (true);
						ornaments [(int)item.rarity].material = menuSetup.GetUnitColorMaterial (item.GetSummoningStoneData ().unlocks.data.element);
					}
				}
			}
		}

		public void EnableRedDot ()
		{
			if (redDotContainer) {
				var child = redDotContainer.GetComponentInChildren<RedDot> ();

				// Needs a non-null item and a RedDot under redDotContainer. Rune and Materials
				// share the rune setup, and creature stones use the shard setup.
				if (item.category == ItemCategory.Rune || item.category == ItemCategory.Materials) {
					child.InitRune (item.id);
				} else if (item.category == ItemCategory.CreatureStone) {
					child.InitShard (item.id);
				} else {
					child.InitItem (item.id);
				}

				redDotContainer.SetActive (true);
			}
		}

		public void EnableRotation ()
		{
			iconModelRoot.GetComponent<RotateObject> ().enabled = true;
			iconModelRoot.GetComponent<RotateObject> ().localRotationSpeedY = iconModelRotationSpeed;
			// Resets the model to the configured start angles, in world space.
			iconModelRoot.transform.eulerAngles = new Vector3 (iconModelStartRotation.x, iconModelStartRotation.y, iconModelStartRotation.z);
		}

		public void SetUnitProgress (int fromAmount, int toAmount, int amountNeeded, float duration, float delay, FastForwardController fastForwardController)
		{
			// If the starting amount already meets the requirement, the red dot appears at once;
			// otherwise EnableRedDot is handed to the bar as a callback.
			if (fromAmount >= amountNeeded)
				EnableRedDot ();

			if (unitProgressBar) {
				// isAnimating stays true until the bar runs its completion callback; without a bar
				// it is left as it was.
				isAnimating = true;
				unitProgressBar.gameObject.SetActive (true);
				unitProgressBar.IncreaseShardCount (fromAmount, toAmount, amountNeeded, duration, delay, fastForwardController, EnableRedDot, () => {
					isAnimating = false;
				});
			}
		}

		public bool IsAnimating ()
		{
			return isAnimating;
		}

		public void AddButtonListener (UnityAction call)
		{
			button.enabled = true;
			button.onClick.AddListener (call);
		}

		public void SetLocked (bool locked)
		{
			lockIcon.gameObject.SetActive (locked);
		}

		public bool IsLocked ()
		{
			// The lock state lives only in the lock icon's active flag.
			return lockIcon.gameObject.activeSelf;
		}
	}
}
