using System.Linq;
using UnityEngine;

namespace BrireLor
{
    /// <summary>
    /// Keeps the live actors. Instances and InstanceIDs are parallel arrays.
    /// </summary>
    public class InstanceManager : MonoBehaviour
    {
        public GameObject SpeciesDefinitionsContainer;
        public string HumanSpeciesKey = "Human";
        public GameObject[] Instances = new GameObject[0];
        public int[] InstanceIDs = new int[0];
        public int CurrentPlayerInstanceID;

        public int GenerateInstanceID()
        {
            // One past the highest live ID, so no live instance has it.
            return InstanceIDs.Length == 0 ? 1 : InstanceIDs.Max() + 1;
        }

        public void AddInstance(int instanceID, GameObject instance)
        {
            Instances = Instances.Append(instance).ToArray();
            InstanceIDs = InstanceIDs.Append(instanceID).ToArray();
        }

        public void ClearAndUnload()
        {
            foreach (GameObject instance in Instances)
            {
                Destroy(instance);
            }
            Instances = new GameObject[0];
            InstanceIDs = new int[0];
        }
    }
}
