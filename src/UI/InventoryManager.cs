using System.Collections.Generic;
using Items;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Alters the player ui element to
    /// egible inventory sprites.
    /// </summary>
    public class InventoryManager : MonoBehaviour
    {
        [SerializeField] private List<InventorySpace> inventoryLocations;

        /// <summary>
        /// Alters the player ui's inventory space
        /// to include updated item images.
        /// </summary>
        /// <param name="inv">The current inventory.</param>
        public void UpdateInventoryDisplay(LinkedList<Item> inv)
        {
            // One enumerator is shared across slots so items fill spaces in list order.
            using (var invEnum = inv.GetEnumerator())
            {
                // Items beyond the number of spaces are never shown; spaces beyond the item count
                // are cleared.
                foreach (var space in inventoryLocations)
                    if (invEnum.MoveNext())
                    {
                        var item = invEnum.Current;
                        // Every listed item must carry info, or this line throws.
                        space.DisplaySprite(item.info.UiDisplaySprite);
                    }
                    else
                    {
                        space.StopDisplaying();
                    }
            }
        }
    }
}
