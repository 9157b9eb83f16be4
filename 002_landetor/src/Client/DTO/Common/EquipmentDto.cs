/*
 * Data shapes for a unit's equipment as exchanged with the server: one item id per body slot,
 * wrapped in an equipmentItems object.
 */
using TeltaRex.Core;

namespace landetor.Client.DTO.Common {
	public class EquipmentDto
	{
		public EquipmentItemsDto equipmentItems;

		[Preserve]
		public EquipmentDto() { }
	}

	public class EquipmentItemsDto
	{
		public EquipmentItemDto feet;
		public EquipmentItemDto weapon;
		public EquipmentItemDto body;
		public EquipmentItemDto hands;
		public EquipmentItemDto head;
		public EquipmentItemDto waist;

		[Preserve]
		public EquipmentItemsDto() { }
	}

	public class EquipmentItemDto
	{
		public string itemId;

		public EquipmentItemDto() { }
	}
}
