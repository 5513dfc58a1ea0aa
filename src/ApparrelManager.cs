/*
 * Shows or hides each held item copy depending on whether its ID is in CurrentlyActiveIDs, then
 * copies that array into the actor's Statistics so a save records what is worn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrireLor
{
    public class ApparrelManager : MonoBehaviour
    {
        public int[] CurrentlyActiveIDs = new int[0];

        public void UpdateApparrel()
        {
            StatisticsManager statsManager = GetComponent<StatisticsManager>();
            // Held items show on the actor only while their IDs are active.
            foreach (int itemID in statsManager.Stats.InventoryItemIDs)
            {
                statsManager.Inventory.GetItemByID(itemID).active = Array.IndexOf(CurrentlyActiveIDs, itemID) >= 0;
            }
            // A new list, so later changes to CurrentlyActiveIDs leave the recorded IDs unchanged.
            statsManager.Stats.ActiveInventoryItemIDs = new List<int>(CurrentlyActiveIDs);
        }
    }
}
