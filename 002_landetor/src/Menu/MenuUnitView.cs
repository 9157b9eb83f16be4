/*
 * Shows a unit model in a menu. Init swaps in the first prefab of the given unit type and scales
 * the model root by that type's menu scale; a repeated call with the same type does nothing.
 */
using landetor.Common;
using landetor.Game;
using landetor.Scripts;
using UnityEngine;

namespace landetor.Menu
{
	public class MenuUnitView : MonoBehaviour
	{
		public Transform unitModelRoot;
		public UnitViewDefinition unit;
		UnitType unitType;

		public void Init(UnitType unitType)
		{
			if (unitType == this.unitType)
				return;

			this.unitType = unitType;

			Destroy(unit.gameObject);
			unit = RenderUtil.InstantiatePrefab<UnitViewDefinition>(unitType.unitPrefabs[0], unitModelRoot.transform, -1);
			var scale = unitType.menuScale;
			unitModelRoot.transform.localScale = new Vector3(scale, scale, scale);
		}
	}
}
