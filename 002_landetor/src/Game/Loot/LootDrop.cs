using landetor.Common;
using UnityEngine;

namespace landetor.Game.Loot
{
    /// <summary>
    /// The drop shown in battle for an item that has a prefab: the item's model under modelRoot,
    /// and the effects LootView plays as the drop flies to the top bar. Drops are pooled by
    /// LootView, so Init replaces the model a reused drop showed before.
    /// </summary>
    public class LootDrop : MonoBehaviour
    {
        public Transform modelRoot;
        public Scripts.Effects effects;

        public void Init(ItemAmount itemAmount)
        {
            modelRoot.DestroyChildren();
            GameObject model = Instantiate(itemAmount.item.prefab);
            model.transform.SetParent(modelRoot, false);
            RenderUtil.SetLayerRecursive(model, gameObject.layer);
        }

        public Scripts.Effects GetEffects()
        {
            return effects;
        }
    }
}
