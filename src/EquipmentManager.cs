/*
 * Collects item objects in the order they are added, keeping duplicates.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrireLor
{
    public class EquipmentManager : MonoBehaviour
    {
        public List<GameObject> Slots = new List<GameObject>();

        public void AddEquipmentToSlots(GameObject item)
        {
            Slots.Add(item);
        }
    }
}
