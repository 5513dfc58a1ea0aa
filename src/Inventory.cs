using System.Collections.Generic;
using UnityEngine;

namespace BrireLor
{
    /// <summary>
    /// Holds copies of item templates. An item's ID is its index in ItemDefinitions. The owner's
    /// Statistics list each held ID once, with its quantity, so that a save holds the inventory.
    /// </summary>
    public class Inventory : MonoBehaviour
    {
        public int SelectedItemID;
        public int SelectedAmount;
        public int SelectedItemIndex;
        public GameObject[] ItemDefinitions = new GameObject[0];
        public EquipmentManager EquipmentManager;
        public ApparrelManager ApparrelManager;
        private readonly Dictionary<int, GameObject> heldItems = new Dictionary<int, GameObject>();

        public void AddItem()
        {
            Statistics stats = GetComponent<StatisticsManager>().Stats;
            if (!stats.InventoryItemIDs.Contains(SelectedItemID))
            {
                stats.InventoryItemIDs.Add(SelectedItemID);
                stats.InventoryItemQuantities.Add(0);
            }
            int entry = stats.InventoryItemIDs.IndexOf(SelectedItemID);
            if (GetItemByID(SelectedItemID) == null)
            {
                // A new copy holds only SelectedAmount, so a load that replays the saved lists keeps their quantities.
                stats.InventoryItemQuantities[entry] = 0;
                heldItems[SelectedItemID] = Instantiate(ItemDefinitions[SelectedItemID]);
                heldItems[SelectedItemID].transform.parent = transform;
            }
            stats.InventoryItemQuantities[entry] += SelectedAmount;
        }

        public GameObject GetItemByID(int itemID)
        {
            return heldItems.TryGetValue(itemID, out GameObject item) ? item : null;
        }
    }
}
