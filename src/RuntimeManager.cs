using UnityEngine;

namespace BrireLor
{
    /// <summary>
    /// The in-game clock. The save keeps no month, so SetDateTime leaves it as it is.
    /// </summary>
    [System.Serializable]
    public class Calendar
    {
        public int Minute;
        public int Hour;
        public int Day;
        public int Month = 1;
        public int Year;

        public void SetDateTime(int minute, int hour, int day, int year)
        {
            Minute = minute;
            Hour = hour;
            Day = day;
            Year = year;
        }
    }

    public class RuntimeManager : MonoBehaviour
    {
        public GameObject PlayerInstance;
        public Calendar Calendar = new Calendar();
        // Scene objects that follow the player, such as its camera. They are off while the actors are replaced.
        public GameObject[] VolatileReferences = new GameObject[0];

        public void PopulateReferences()
        {
            foreach (GameObject reference in VolatileReferences)
            {
                reference.transform.parent = PlayerInstance.transform;
            }
        }

        public void SetVolatileReferencesActiveState(bool state)
        {
            foreach (GameObject reference in VolatileReferences)
            {
                reference.active = state;
            }
        }
    }
}
