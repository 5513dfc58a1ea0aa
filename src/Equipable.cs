using UnityEngine;

namespace BrireLor
{
    /// <summary>
    /// Marks an item as one that can be equipped.
    /// </summary>
    public class Equipable : MonoBehaviour
    {
    }
}
