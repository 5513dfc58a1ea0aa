// Stand-in for the Unity engine, which is not on this machine: input, time, the application and JSON.
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
    // The host sets the buttons held and the axes pushed in each frame.
    public static class Input
    {
        public static readonly HashSet<string> Buttons = new HashSet<string>();
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

        public static bool GetButton(string buttonName)
        {
            return Buttons.Contains(buttonName);
        }

        public static float GetAxis(string axisName)
        {
            return Axes.TryGetValue(axisName, out float value) ? value : 0;
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
    }

    public static class Application
    {
        public static string persistentDataPath;
        // Set by Quit: the host's frame loop ends, the process does not.
        public static bool HasQuit;

        public static void Quit()
        {
            HasQuit = true;
        }

        // For the host: an empty scene with its save folder.
        public static void Reset(string dataPath)
        {
            persistentDataPath = dataPath;
            HasQuit = false;
            Transform.Roots.Clear();
        }

        // For the host: one frame, then the destroys it asked for.
        public static void RunFrame()
        {
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                behaviour.RunFrame();
            }
            foreach (GameObject destroyed in Object.PendingDestroys)
            {
                destroyed.transform.parent = null;
                Transform.Roots.Remove(destroyed.transform);
            }
            Object.PendingDestroys.Clear();
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), options);
        }

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }
}
