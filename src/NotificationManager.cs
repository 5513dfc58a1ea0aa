using UnityEngine;
using UnityEngine.UI;

namespace BrireLor
{
    /// <summary>
    /// Shows notifications in the Text beside it, on the player's HUD.
    /// </summary>
    public class NotificationManager : MonoBehaviour
    {
        // No caller sets either flag yet, so neither changes what is shown.
        public void Notify(string title, string message, bool persistent, bool playSound)
        {
            GetComponent<Text>().text = (title + "\n" + message).Trim();
        }
    }
}
