/*
 * Holds the visuals for one equipment slot: it toggles the markers for the empty, filled and
 * available states and exposes the button and item container that EquipmentView fills in.
 */
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu {
	public class EquipmentHolder : MonoBehaviour {
		public GameObject noEquipment;
		public GameObject noEquipmentAvailable;
		public GameObject equipment;
		public GameObject equipmentAvailable;
		public Button button;
		public Transform itemContainer;

		public void SetAvailable(bool hasEquipment) {
			noEquipmentAvailable.gameObject.SetActive(hasEquipment);
			equipmentAvailable.gameObject.SetActive(hasEquipment);
		}
		/// <summary>
		/// available drives both availability markers together, while filled only toggles the
		/// equipment object.
		/// </summary>
		public void Set(bool available, bool filled) {
			this.noEquipmentAvailable.gameObject.SetActive(available);
			this.equipmentAvailable.gameObject.SetActive(available);
			this.equipment.SetActive(filled);
		}

		public void Update() {

		}
	}
}
