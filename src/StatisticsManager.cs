using System.Collections.Generic;
using UnityEngine;

namespace BrireLor
{
    /// <summary>
    /// An actor's saved state. A new one is the default player of MetaData.
    /// </summary>
    [System.Serializable]
    public class Statistics
    {
        public string FirstName = "Player";
        public string LastName = "Character";
        public int Level = 1;
        public bool IsPlayer;
        public int InstanceID;
        public float LocationX;
        public float LocationY;
        public float LocationZ;
        public float RotationX;
        public float RotationY;
        public float RotationZ;
        public List<int> InventoryItemIDs = new List<int>();
        public List<int> InventoryItemQuantities = new List<int>();
        public List<int> ActiveInventoryItemIDs = new List<int>();
    }

    public class StatisticsManager : MonoBehaviour
    {
        public Statistics Stats;
        public Inventory Inventory;

        // Stats follow the transform, so that a save holds where the actor stands.
        void Update()
        {
            Stats.LocationX = transform.position.x;
            Stats.LocationY = transform.position.y;
            Stats.LocationZ = transform.position.z;
            Stats.RotationX = transform.eulerAngles.x;
            Stats.RotationY = transform.eulerAngles.y;
            Stats.RotationZ = transform.eulerAngles.z;
        }
    }
}
